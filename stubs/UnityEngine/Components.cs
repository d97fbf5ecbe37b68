// Stand-in for the Unity engine: AudioSource, MeshRenderer and the UI components Text, Image, Button.
namespace UnityEngine {

	public class AudioSource : Behaviour {

		float level = 1;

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
	}
}
