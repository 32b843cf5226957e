/*
 * Declares a contract for a single parameterless Load step with no result.
 */
namespace Norbevia.Channel {
	internal interface MBaseGlobalLoad {
		void Load();
	}
}
