// Stand-in for Unity's SendMessageOptions: whether SendMessage with no receiver logs an error.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
