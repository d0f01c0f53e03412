using System;
using System.Collections.Generic;

namespace KSPCommunityFixes {
	// API class, contains main properties and methods to work with KSPCF patches
	public static class KSPCommunityFixes {

		/// <summary>
		/// Called from RefitCompatPostLoad.ModuleManagerPostLoad once the mod loader has finished.
		/// </summary>
		public static void MMPostLoadCallback() { }

		// List of patches that enabled
		public static HashSet<string> enabledPatches = new HashSet<string>();
		// Dictionary of initiated patch classes by type
		public static Dictionary<Type, object> patchInstances = new Dictionary<Type, object>();
	}

	// Base patch class
	public abstract class BasePatch {

		public static void Patch(Type patchType) { }
	}
}
