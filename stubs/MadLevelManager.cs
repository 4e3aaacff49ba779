// A small working replacement for the level manager asset, written from its callers in src/Popwindows.cs:
// the level configuration is read from levels.txt beside the game at the first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace MadLevelManager {
	public static class MadLevel {
		public enum Type { Other, Level }

		static MadLevelConfiguration configuration;
		static MadLevelConfiguration.Level current;

		public static MadLevelConfiguration activeConfiguration {
			get { return configuration ?? (configuration = MadLevelConfiguration.Load ()); }
		}
		public static string currentLevelName {
			get { return current.name; }
		}
		public static string currentGroupName {
			get { return activeConfiguration.groups.Find (g => g.id == current.groupId).name; }
		}
		public static string arguments {
			get { return current.arguments; }
		}
		// This configuration has no extensions.
		public static bool hasExtension {
			get { return false; }
		}

		public static void LoadLevelByName (string name) {
			current = activeConfiguration.FindLevelByName (name);
			Application.LoadLevel (name);
		}
		public static bool HasNextInGroup (Type type) {
			return Next (type) != null;
		}
		public static void LoadNextInGroup (Type type) {
			LoadLevelByName (Next (type).name);
		}
		static MadLevelConfiguration.Level Next (Type type) {
			return activeConfiguration.levels.Where (l => l.groupId == current.groupId && l.type == type && l.order > current.order).OrderBy (l => l.order).FirstOrDefault ();
		}
		public static bool CanContinue () {
			throw new NotSupportedException ("no extensions");
		}
		public static void Continue () {
			throw new NotSupportedException ("no extensions");
		}
	}

	public class MadLevelConfiguration {
		public class Group {
			public int id;
			public string name;
		}

		public class Level {
			public string name;
			public MadLevel.Type type;
			public int groupId;
			public int order;
			public string arguments;
		}

		public List<Group> groups = new List<Group> ();
		public List<Level> levels = new List<Level> ();

		public static MadLevelConfiguration Load () {
			var c = new MadLevelConfiguration ();
			foreach (var line in File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "levels.txt"))) {
				var f = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0 || f [0].StartsWith ("#")) {
					continue;
				}
				if (f [0] == "group") {
					c.groups.Add (new Group { id = int.Parse (f [1]), name = f [2] });
				} else {
					c.levels.Add (new Level { name = f [1], type = Enum.Parse<MadLevel.Type> (f [2]), groupId = int.Parse (f [3]), order = int.Parse (f [4]), arguments = f.Length > 5 ? f [5] : "" });
				}
			}
			return c;
		}
		public Level FindLevelByName (string name) {
			return levels.Find (l => l.name == name);
		}
		public Group FindGroupByName (string name) {
			return groups.Find (g => g.name == name);
		}
	}

	public static class MadLevelProfile {
		public static void SetCompleted (string levelName, bool completed) {
			PlayerPrefs.SetInt (levelName + "_completed", completed ? 1 : 0);
		}
		public static bool IsCompleted (string levelName) {
			return PlayerPrefs.GetInt (levelName + "_completed") == 1;
		}
	}
}
