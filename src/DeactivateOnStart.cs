/// <summary>
/// A scuffed fix, used so that a particular game object won't show up for VR if players are showing all of them in the scene.
/// </summary>
public class DeactivateOnStart : GameBehaviour
{
    public override void OnPostLoadFirst()
    {
        // Runs after loading so other setup can still find the object before it is hidden and this
        // component removed.
        base.OnPostLoadFirst();
        Disable();
    }

    private void Disable()
    {
        gameObject.SetActive(false);
        Destroy(this);
    }
}
