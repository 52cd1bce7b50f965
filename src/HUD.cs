/*
 * Drives the in-game HUD. Each frame it colours the crosshair by the aim key, fills the health bar
 * from the player's health, and stacks the visible pickup and siege notices into preset message
 * positions. Other components show and hide the notices, reload bar, bow crosshair and key notice
 * through the public methods. The reload bar can be set directly or filled by a timed coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HUD : MonoBehaviour {

    [Header("Crosshair")]
    public Image crosshair;
    public Color crosshairDefaultColor;
    public Color crosshairAimColor;

    [Header("PickupNote")]
	public Image pickUpNotice;
	public Text pickUpText;
    public Image pickUpShieldNotice;
    public Text pickUpShieldText;



    [Header("BowCrosshair")]
    public Image bowCrosshair;

    [Header("KeyNotice")]
    public GameObject keyNotice;

    [Header("ReloadProgress")]
    public GameObject reloadBackground;
    public Image reloadProgress;

    [Header("SiegeWeaponNote")]
    public GameObject siegeNoticeBackground;
    public Text siegeNoticeText;

    [Header("Health")]
    public Image healthProgress;

    /// <summary>
    /// These read activeInHierarchy, so a notice under an inactive parent counts as hidden.
    /// </summary>
    bool weaponNoticeActive { get { return pickUpNotice.gameObject.activeInHierarchy; } }
    bool shieldNoticeActive { get { return pickUpShieldNotice.gameObject.activeInHierarchy; } }
    bool siegeNoticeActive { get { return siegeNoticeBackground.gameObject.activeInHierarchy; } }

    /// <summary>
    /// Captured in Start; this is the third-person bow crosshair position that cameraViewChanged
    /// restores.
    /// </summary>
    Vector2 originalBowCrosshairPos;

    /// <summary>
    /// Slots are filled in the order weapon, shield, siege, so the array needs as many entries as
    /// notices that can show at once, up to three.
    /// </summary>
    public Vector2[] hudMessagePositions;
    


	void Start(){
		hidePickupInfo();
        hidePickupShieldInfo();
        hideBowCrosshair();
        hideReloadInfo();
        hideSiegeInfo();
        keyNotice.SetActive(false);
        originalBowCrosshairPos = bowCrosshair.GetComponent<RectTransform>().anchoredPosition;
	}

	void Update () 
    {
        if (Input.GetKey(Controls.aimKey))
        {
            crosshair.color = crosshairAimColor;
        }
        else
        {
            crosshair.color = crosshairDefaultColor;
        }

        // The player is looked up every frame, so the bar drops to zero once no movement
        // controller exists, as after the character is killed.
        CharacterMovementController player = FindObjectOfType<CharacterMovementController>();
        if(player != null)
        {
            if(player.GetComponent<HealthComponent>() != null)
            {
                // Fraction of max health: 30 of 120 gives 0.25.
                healthProgress.fillAmount = player.GetComponent<HealthComponent>().Health / player.GetComponent<HealthComponent>().maxHealth;
            }
            else
            {
                healthProgress.fillAmount = 0;
            }
            
        }
        else
        {
            healthProgress.fillAmount = 0;
        }
        

        // Visible notices take consecutive slots: with only the shield and siege notices showing,
        // the shield goes to slot 0 and the siege notice to slot 1.
        int ofs = 0;

        if (weaponNoticeActive)
        {
            pickUpNotice.GetComponent<RectTransform>().anchoredPosition = hudMessagePositions[ofs];
            ofs++;
        }

        if (shieldNoticeActive)
        {
            pickUpShieldNotice.GetComponent<RectTransform>().anchoredPosition = hudMessagePositions[ofs];
            ofs++;
        }

        if (siegeNoticeActive)
        {
            siegeNoticeBackground.GetComponent<RectTransform>().anchoredPosition = hudMessagePositions[ofs];
            ofs++;
        }
	}

	public void showPickupInfo(Weapon weapon){
        pickUpNotice.gameObject.SetActive(true);
        pickUpText.enabled = true;
        // The key name is read from Controls, so a rebinding shows up the next time this text is
        // set.
        pickUpText.text = "Press " + Controls.pickupWeaponKey + " to pick up " + weapon.name;

	}
	

    public void hidePickupInfo(){
		
        pickUpNotice.gameObject.SetActive(false);
        pickUpText.enabled = false;
    }

    public void showPickupShieldInfo(Shield shield)
    {
        pickUpShieldNotice.gameObject.SetActive(true);
        pickUpShieldText.enabled = true;
        pickUpShieldText.text = "Press " + Controls.pickupShieldKey + " to pick up " + shield.name;

    }



    public void hidePickupShieldInfo()
    {

        pickUpShieldNotice.gameObject.SetActive(false);
        pickUpShieldText.enabled = false;
    }

    public void showBowCrosshair()
    {
        bowCrosshair.gameObject.SetActive(true);
    }

    public void hideBowCrosshair()
    {
        bowCrosshair.gameObject.SetActive(false);
    }

    public void showKeyNotice()
    {
        keyNotice.SetActive(true);

    }

    private void hideKeyNotice()
    {
        keyNotice.SetActive(false);

    }

    public void showReloadInfo(float currentValue, float startValue)
    {
        reloadBackground.SetActive(true);
        // Counts up as currentValue counts down: 3 of 4 remaining gives 0.25.
        reloadProgress.fillAmount = 1 - currentValue/startValue;
    }

    public void hideReloadInfo()
    {
        reloadBackground.SetActive(false);
    }

    public void showSiegeInfo(bool enter, string siegeWeaponName)
    {
        siegeNoticeBackground.SetActive(true);
        if (enter)
        {
            siegeNoticeText.text = "Press " + Controls.siegeWeaponKey + " to use " + siegeWeaponName;
        }
        else
        {
            siegeNoticeText.text = "Press " + Controls.siegeWeaponKey + " to leave " + siegeWeaponName;
        }
    }

    public void hideSiegeInfo()
    {
        siegeNoticeBackground.SetActive(false);
    }

    public void cameraViewChanged(bool isFps)
    {
        if (isFps)
        {
            // First-person view centres the bow crosshair on its anchor.
            bowCrosshair.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            bowCrosshair.GetComponent<RectTransform>().anchoredPosition = originalBowCrosshairPos;
        }
    }

    public void autoLerpReload(float reloadTime)
    {
        // The lerp is started by name, so stopping by name ends an earlier reload lerp first.
        StopCoroutine("reloadLerp");
        StartCoroutine("reloadLerp", reloadTime);
    }

    /// <summary>
    /// Fills from 0 toward 1 over reloadTime seconds of scaled time, then hides the bar. At 60
    /// frames per second, a one-second reload takes about 61 steps, and the last one shows a full
    /// bar before hiding it.
    /// </summary>
    IEnumerator reloadLerp(float reloadTime)
    {
        float currentReloadTime = 0;

        while (true)
        {
            // The bar is re-activated every step, so a hideReloadInfo call during the lerp only
            // hides it until the next frame.
            reloadBackground.SetActive(true);
            reloadProgress.fillAmount =  currentReloadTime / reloadTime;

            currentReloadTime += Time.deltaTime;

            if (currentReloadTime > reloadTime)
            {
                reloadBackground.SetActive(false);
                yield break;
            }
            else
            {
                yield return null;
            }

        }
    }

}
