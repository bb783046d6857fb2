using System;

namespace SRPG
{
	// イベントアクションの表示名・説明・色
	[AttributeUsage(AttributeTargets.Class)]
	public class EventActionInfo : Attribute
	{
		public string Name;
		public string Description;
		public int Color;
		public int BackgroundColor;

		public EventActionInfo(string name, string description, int color, int backgroundColor)
		{
			this.Name = name;
			this.Description = description;
			this.Color = color;
			this.BackgroundColor = backgroundColor;
		}
	}
}
