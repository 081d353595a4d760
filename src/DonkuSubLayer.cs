/*
 * Base class for the pages that DonkuUIController stacks. show calls reset and then activates the
 * object, dismiss deactivates it, and back asks the controller set by setDonkuController to return
 * to the previous page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DonkuSubLayer : FENSALIXScene
{
    protected DonkuUIController parentController;

	public override void onSceneLoaded( Dictionary<string, object> data )
	{

	}

    public virtual void reset()
    {
        
    }

	public virtual void show()
	{
        this.reset();

        this.gameObject.SetActive(true);
	}

	public virtual void dismiss()
	{
        this.gameObject.SetActive(false);
	}

    public virtual void back()
    {
        if(this.parentController != null)
        {
            this.parentController.Back();
        }
    }

    public void setDonkuController( DonkuUIController controller )
    {
        this.parentController = controller;
    }
}
