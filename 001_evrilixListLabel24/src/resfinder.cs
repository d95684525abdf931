/// <summary>
/// Anchor type for resource lookups by the toolbox bitmap attributes. It lives in the global namespace,
/// so that a resource name such as "evrilix.ListLabel24.ListLabel.bmp" is taken as it is.
/// </summary>
internal class resfinder
{
}
