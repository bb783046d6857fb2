/*
 * Attribute for event action classes; the constructor keeps none of its arguments.
 */
using System;

namespace SRPG
{
	// イベントアクションの表示名・説明・色
	[AttributeUsage(AttributeTargets.Class)]
	public class EventActionInfo : Attribute
	{
		public EventActionInfo(string name, string description, int color, int backgroundColor)
		{
		}
	}
}
