/*
 * Reads this process's own command-line arguments into a new options object on each Parse call.
 * Prefixes match case-insensitively, a later -smoketest= replaces an earlier one, and arguments
 * with neither prefix are skipped. A -url= argument contributes only the integer ids found in its
 * query string.
 */
using System;

/// <summary>
/// Options read from this process's command line:
///   -smoketest=&lt;name&gt;                         smoke test to download and replay
///   -url=http://host:port/?idplayers=2&amp;idgames=3   ids of the online session (0 when absent)
/// </summary>
public class CommandLineOptions
{
	private const string k_smokeTestOption = "-smoketest=";
	private const string k_urlOption = "-url=";

	public int m_idplayers;
	public int m_idgames;

	public string SmokeTestName { get; private set; }

	private CommandLineOptions()
	{
		SmokeTestName = string.Empty;
	}

	public static CommandLineOptions Parse()
	{
		CommandLineOptions options = new CommandLineOptions();
		string[] args = Environment.GetCommandLineArgs();
		// args[0] is the program itself.
		for (int i = 1; i < args.Length; ++i)
		{
			string arg = args[i];
			if (arg.StartsWith(k_smokeTestOption, StringComparison.OrdinalIgnoreCase))
			{
				options.SmokeTestName = arg.Substring(k_smokeTestOption.Length);
			}
			else if (arg.StartsWith(k_urlOption, StringComparison.OrdinalIgnoreCase))
			{
				options.ParseUrlQuery(arg.Substring(k_urlOption.Length));
			}
		}
		return options;
	}

	private void ParseUrlQuery(string url)
	{
		int query = url.IndexOf('?');
		if (query < 0)
		{
			return;
		}
		foreach (string pair in url.Substring(query + 1).Split('&'))
		{
			string[] keyValue = pair.Split(new char[] { '=' }, 2);
			int value;
			// Pairs without '=' or with a non-integer value are skipped, leaving ids at 0; a
			// repeated key keeps its last value, e.g. idgames=3&idgames=5 gives 5.
			if (keyValue.Length != 2 || !int.TryParse(keyValue[1], out value))
			{
				continue;
			}
			if (keyValue[0] == "idplayers")
			{
				m_idplayers = value;
			}
			else if (keyValue[0] == "idgames")
			{
				m_idgames = value;
			}
		}
	}
}
