// Stand-in for the Prime31 social sign-in plug-in's manager object (the game only creates it).
namespace Prime31
{
	public class FacebookManager : UnityEngine.MonoBehaviour
	{
	}
}
