/*
 * Makes Scene view clicks on its children select this GameObject instead.
 */
using UnityEngine;


namespace Solnelix
{
    [SelectionBase]
    public class SelectionBase : MonoBehaviour
    {
        public SelectionBase ()
        {

        }
    }
}
