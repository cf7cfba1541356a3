using UnityEngine;

/**
 * Purchasing of IAP is independent of the current user's pro status
 */

public class WPIntegration : MonoBehaviour {
	static private WPIntegration instance;
	
	public event System.Action<bool> RateTouched;
	
	static private bool isProUser = false;
	
	void Start()
	{
		IsProUser = Settings.Instance.IsProUser;
	}
	
	static public WPIntegration Instance{
		get{
			return instance;
		}
	}
	
	void Awake()
	{
		 if (instance != null && instance != this)
         {
             Destroy(this.gameObject);
			 return;
         }
 
         instance = this;
         DontDestroyOnLoad(this.gameObject); 
	}
	
	public bool IsProUser{
		get{ return isProUser;}
		set{isProUser = isProUser || value; }
	}
	
	void Update () {
	}
	
	public void RateAppTouched(bool selectLevel)
	{
		if(RateTouched != null)
			RateTouched(true);
	
		Settings.Instance.UserRated = true;
		Settings.Instance.Write();
		TrackManager.Instance.AddRatePack(selectLevel);
	}

    internal void PurchasePro() {
        
        // Make the purchase call to the store
        #if UNITY_WP8
        Utils.Log("Making call to store");

        Prime31.WinPhoneStore.Store.requestProductPurchase("proedition1", (receipt, error) => {
            
            Utils.Log("Received store response");

            if (receipt != null)
            {
                Utils.Log("purchase completed with receipt: " + receipt);
                IsProUser = true;
                Settings.Instance.IsProUser = true;
                Settings.Instance.Write(); 
            }
            else if (error != null)
                Utils.Log("error purchasing product: " + error);
        });
        
        Utils.Log("Returning from purchase call");
        #endif
    }
}
