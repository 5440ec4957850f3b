// Stand-in for the UnityEngine.Playables namespace (plain engine stand-in): src/ imports it (InterestPoint) but uses none of its types, so only the namespace is declared.
namespace UnityEngine.Playables
{
}
