// Namespaces of the game's own shared code that SManager.cs, TrackManager.cs and ScoreManager.cs import.
namespace SaveModels
{
}

namespace Scripts.Daily
{
}

namespace Common
{
	// Same order as languages (en = 0), so (LANGUAGE)DataManager.language reads the game's English.
	internal enum LANGUAGE
	{
		English = 0
	}
}
