/*
 * Base popup that caches the UIController in Awake for subclasses; its show, hide and back
 * handlers do nothing.
 */
using UnityEngine;

public class UIPopup : UI {
	protected UIController uIController;
    
    // Use this for initialization
	protected override void Awake() {
		uIController = UIController.getInstance ();
		
	}
    protected override void Start() {
       
	}
    
	public override void Show() {
	}
	
	public override void Hide() {
	}

  	public override void onClickBack()
	{
	}
}
