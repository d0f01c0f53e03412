/*
 * Relays a post-load call to KSPCommunityFixes.MMPostLoadCallback, whose body is empty.
 */
namespace KSPCommunityFixes {
	public static class RefitCompatPostLoad {
		public static void ModuleManagerPostLoad() {
			KSPCommunityFixes.MMPostLoadCallback();
		}
	}
}
