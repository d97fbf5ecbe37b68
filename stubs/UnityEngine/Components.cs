// Stand-in for the Unity engine: AudioSource, MeshRenderer, the UI components Text, Image, Button,
// and the events that a button's OnClick and an EventTrigger's pointer down and up run.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {

	public class AudioSource : Behaviour {

		float level = 1;

		/// <summary>
		/// isPlaying stays true from Play until Stop, as no clip plays here; in Unity it turns
		/// false once a clip that does not loop has ended.
		/// </summary>
		public bool isPlaying { get; private set; }

		public float volume {
			get { return level; }
			set { level = Mathf.Clamp(value, 0, 1); }
		}

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}

		internal override void copyFrom(Component other) {
			base.copyFrom(other);
			level = ((AudioSource)other).level;
		}
	}

	public class Renderer : Component {

		public bool enabled = true;

		internal override void copyFrom(Component other) {
			enabled = ((Renderer)other).enabled;
		}
	}

	public class MeshRenderer : Renderer {
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {

		public string text = "";

		internal override void copyFrom(Component other) {
			base.copyFrom(other);
			text = ((Text)other).text;
		}
	}

	public class Image : Behaviour {
	}

	public class Button : Behaviour {

		public UnityEvent onClick = new UnityEvent();
	}
}

namespace UnityEngine.Events {

	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {

		UnityAction calls = delegate { };

		public void AddListener(UnityAction call) {
			calls += call;
		}

		public void Invoke() {
			calls();
		}
	}

	public class UnityEvent<T0> {

		UnityAction<T0> calls = delegate { };

		public void AddListener(UnityAction<T0> call) {
			calls += call;
		}

		public void Invoke(T0 arg0) {
			calls(arg0);
		}
	}
}

namespace UnityEngine.EventSystems {

	public class BaseEventData {
	}

	public class PointerEventData : BaseEventData {
	}

	public enum EventTriggerType { PointerDown, PointerUp }

	// Runs the entries set for a pointer event, as a held button's EventTrigger does.
	public class EventTrigger : MonoBehaviour {

		public class Entry {
			public EventTriggerType eventID;
			public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
		}

		public List<Entry> triggers = new List<Entry>();

		public void OnPointerDown(PointerEventData eventData) {
			execute(EventTriggerType.PointerDown, eventData);
		}

		public void OnPointerUp(PointerEventData eventData) {
			execute(EventTriggerType.PointerUp, eventData);
		}

		void execute(EventTriggerType id, BaseEventData eventData) {
			foreach (Entry e in triggers) {
				if (e.eventID == id) e.callback.Invoke(eventData);
			}
		}
	}
}
