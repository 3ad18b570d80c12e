// Stand-in for Unity's uGUI (UnityEngine.UI): the Slider and Button members the scripts call, and a
// click for the host.
using System;

namespace UnityEngine.UI {

	public class Slider : Component {
		public float value;
	}

	public class Button : Component {
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent {
			Action listeners;

			public void AddListener (Action call) { listeners += call; }
			public void Invoke () { listeners?.Invoke(); }
		}
	}
}
