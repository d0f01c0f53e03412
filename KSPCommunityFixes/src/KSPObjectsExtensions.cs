/*
 * Gathers a part's modules of type T into a new list, scanning Part.Modules by index.
 */
using System.Collections.Generic;

namespace KSPCommunityFixes {
	public static class KSPObjectsExtensions {

		public static List<PartModule> FindModulesImplementingReadOnly<T>(this Part part) {
			var modules = new List<PartModule>();
			// A null part gives back the empty list, never null.
			if (part == null) return modules;
			var partModules = part.Modules;
			for (int i = 0, partModulesCount = partModules.Count; i < partModulesCount; i++) {
				PartModule module = partModules[i];
				if (module is T) modules.Add(module);
			}

			return modules;
		}
	}
}
