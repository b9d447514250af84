/*
 * Base dialog whose Show and Hide toggle the GameObject and keep Controller.c.IsDialogVisible in
 * step. IsVisible reads only the object's own active flag.
 */
using UnityEngine;

public class DialogController : MonoBehaviour
{

    public virtual void Show ()
    {
        Controller.c.IsDialogVisible = true;
        gameObject.SetActive (true);
    }

    public virtual void Hide ()
    {
        Controller.c.IsDialogVisible = false;
        gameObject.SetActive (false);
    }

    public bool IsVisible ()
    {
        return gameObject.activeSelf;
    }
}
