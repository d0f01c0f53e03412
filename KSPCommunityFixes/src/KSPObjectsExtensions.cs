using System.Collections.Generic;

namespace KSPCommunityFixes {
	public static class KSPObjectsExtensions {

		/// <summary>
		/// The test is "is T", so T may be an interface. A null part yields an empty list.
		/// </summary>
		public static List<PartModule> FindModulesImplementingReadOnly<T>(this Part part) {
			var modules = new List<PartModule>();
			if (part == null) return modules;
			var modules1 = part.Modules;
			for (int i = 0, modules1Count = modules1.Count; i < modules1Count; i++) {
				PartModule module = modules1[i];
				if (module is T) modules.Add(module);
			}

			return modules;
		}
	}
}
