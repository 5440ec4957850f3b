// Stand-in for InControl's BindingListenOptions: how a set listens for new bindings (kept values).
namespace InControl
{
    public class BindingListenOptions
    {
        public bool IncludeMouseButtons { get; set; }

        /// <summary>Whether a new binding is taken away from the other actions of the set that have it.</summary>
        public bool UnsetDuplicateBindingsOnSet { get; set; }
    }
}
