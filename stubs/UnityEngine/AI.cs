// Stand-in for the UnityEngine.AI namespace (plain engine stand-in): src/ imports it in several files but uses none of its types, so only the namespace is declared.
namespace UnityEngine.AI
{
}
