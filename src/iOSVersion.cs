using UnityEngine;
using System.Text.RegularExpressions;

public class iOSVersion {
	
	/// <summary>
	/// The pattern is "OS", a space and major.minor with an optional patch; the patch capture may
	/// match empty.
	/// </summary>
	private static Regex versionMatcher = new Regex("OS"+'\\'+" (\\d+)\\.(\\d+)\\.?(\\d?)",RegexOptions.IgnoreCase | RegexOptions.Singleline);
	
	/// <summary>
	/// Always returns three entries; any part that is missing or unparsable is zero.
	/// </summary>
	public static int[] Get()
	{
		int[] version = new int[3];
		var systemInfo = UnityEngine.SystemInfo.operatingSystem;
		var match = versionMatcher.Match(systemInfo);
		for(int i = 0;i < 3;i++)
		{
		if(match == null)
		{
			version[i] = 0;
		}	
		else if(i >= match.Groups.Count || !match.Groups[i + 1].Success)
		{
			version[i] = 0;
		}
		else if(!int.TryParse(match.Groups[i+1].Value,out version[i]))
		{
			version[i] = 0;
		}
		}
		return version;
	}
}
