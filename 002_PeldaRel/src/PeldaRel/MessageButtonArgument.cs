/*
 * Describes one message button; the simple constructor uses the name as display text, leaves the
 * description empty and always validates.
 */
using System;

namespace PeldaRel
{

	public struct MessageButtonArgument
	{
		public string Name;
		public string DisplayText;
		public string Description;
		public Action Callback;
		public Func<bool> Validation;

		public MessageButtonArgument(string name, Action callback)
		{
			Name = DisplayText = name;
			Description = String.Empty;
			Callback = callback;
			Validation = () => true;
		}

	}

}
