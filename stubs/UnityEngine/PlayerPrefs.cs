// Stand-in for the Unity engine: PlayerPrefs, kept in a text file (key=value a line) on Save.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public static class PlayerPrefs {

		static Dictionary<string, int> values;
		static string path = "playerprefs.txt";

		// The file is read on first use; reset opens another one.
		internal static void open(string file) {
			path = file;
			values = null;
		}

		static Dictionary<string, int> prefs {
			get {
				if (values != null) return values;
				values = new Dictionary<string, int>();
				if (File.Exists(path)) {
					foreach (string line in File.ReadAllLines(path)) {
						int eq = line.LastIndexOf('=');
						if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) values[line.Substring(0, eq)] = v;
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) {
			return prefs.TryGetValue(key, out int v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) {
			prefs[key] = value;
		}

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> p in prefs) lines.Add(p.Key + "=" + p.Value);
			File.WriteAllLines(path, lines);
		}
	}
}
