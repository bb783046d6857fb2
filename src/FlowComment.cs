/*
 * Keeps a serialized list of placed, coloured text notes on a component that also runs in edit
 * mode, so the notes can be edited outside play mode.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FlowComment : MonoBehaviour
{
    [System.Serializable]
    public struct Comment
    {
        public Vector2 Position;
        public string Text;
        public Color Color;
        public Color Background;
        public int FontSize;

        /// <summary>
        /// Only position and text are given; the other fields get fixed defaults.
        /// </summary>
        public Comment(Vector2 pos, string text)
        {
            Position = pos;
            Text = text;
            FontSize = 20;
            Background = Color.gray;
            Color = Color.black;
        }
    }

    public List<Comment> Comments = new List<Comment>();

    void Awake()
    {
    }
}
