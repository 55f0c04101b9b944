// Stand-in for the game engine's script API: placeholder until the engine stand-in lands.
namespace UnityEngine
{
	public class MonoBehaviour
	{
	}
}
