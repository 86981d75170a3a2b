/*
 * Holds two boolean override flags and converts them to and from a JSON object keyed by the
 * property names. LoadFrom reads only the keys present, so a missing key leaves that flag at its
 * current value.
 */
using System;

namespace Launcher.Core.Client
{
	[Serializable]
	public class SettingsOverride : SettingsBase
	{
		private bool debugMode;

		private bool patcherUpdaterSafeMode;

		public SettingsOverride()
		{
		}

		public bool DebugMode
		{
			get
			{
				return debugMode;
			}
			set
			{
				debugMode = value;
			}
		}

		public bool PatcherUpdaterSafeMode
		{
			get
			{
				return patcherUpdaterSafeMode;
			}
			set
			{
				patcherUpdaterSafeMode = value;
			}
		}

		public JSONNode ToSettingsNode()
		{
			JSONObject obj = new JSONObject();
			// These key strings must match those checked in LoadFrom, or a saved node will not
			// restore both flags.
			obj.Add("DebugMode", new JSONBool(DebugMode));
			obj.Add("PatcherUpdaterSafeMode", new JSONBool(PatcherUpdaterSafeMode));
			return obj;
		}

		public void LoadFrom(JSONNode parameters)
		{
			if (parameters.HasKey("DebugMode"))
			{
				DebugMode = parameters["DebugMode"].AsBool;
			}
			if (parameters.HasKey("PatcherUpdaterSafeMode"))
			{
				PatcherUpdaterSafeMode = parameters["PatcherUpdaterSafeMode"].AsBool;
			}
		}
	}
}
