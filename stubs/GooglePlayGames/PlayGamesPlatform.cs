// Stand-in for Google Play Games Services (GooglePlayGames): Activate makes it Social's platform; it signs in the
// local user and keeps scores and achievements in memory like the engine's local platform.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public static PlayGamesPlatform Activate()
		{
			// The engine's reset puts a fresh local platform back, so a test's next Activate starts clean.
			if(!(Social.Active is PlayGamesPlatform)) Social.Active = new PlayGamesPlatform();
			return (PlayGamesPlatform)Social.Active;
		}
	}
}
