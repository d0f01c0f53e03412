namespace Refit.Fixes
{
    /// <summary>
    /// Groups fixes under one heading in the window; <see cref="RefitFixes"/> sorts by it first.
    /// </summary>
    public enum FixCategory
    {
        Physics
    }
}
