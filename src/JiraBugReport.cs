public class JiraBugReport
{
	/// <summary>
	/// Joins a base URI and a relative path with exactly one '/' between them.
	/// </summary>
	public static string URIPathCombine(string baseUri, string relative)
	{
		return baseUri.TrimEnd('/') + "/" + relative.TrimStart('/');
	}
}
