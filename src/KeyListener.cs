/*
 * Captures a new key for one binding. Init loads the binding's current key, and each frame any
 * pressed key becomes the candidate. Confirm writes the candidate to Controls, refreshes all key
 * buttons, saves, and reports to KeySettings before closing; cancel closes without writing.
 */
using UnityEngine;
using UnityEngine.UI;


public class KeyListener : MonoBehaviour {

	public Button confirmKeyButton;
	public Button cancelKeyButton;

	public Text optionNameText;
	public Text currentKeyText;

	private KeyCode currentCode;
	private string currentControlsName;
	private string currentDisplayName;
	private string currentControlsDescription;
	
	void OnEnable(){
		FindObjectOfType<Tooltip>().hideTooltip();
	}
	
	void Start () {

		confirmKeyButton.onClick.AddListener(()=>{
			KeyButton.setValue(currentCode, currentControlsName);

			foreach(KeyButton k in FindObjectsOfType<KeyButton>()){
				k.updateVisuals();
			}
			Controls.saveControls();
			

			FindObjectOfType<KeySettings>().legalKeyAssigned();

			gameObject.SetActive(false);
			
		});
		
		cancelKeyButton.onClick.AddListener(()=>{
			gameObject.SetActive(false);
		});
	}
	

	void Update () {
		// Key capture pauses while the mouse is over either button, so the click that presses them
		// is not taken as the new key.
		if (!confirmKeyButton.GetComponent<MouseHoverDetection>().IsMouseOverGameObject && !cancelKeyButton.GetComponent<MouseHoverDetection>().IsMouseOverGameObject){
			// If several keys go down in one frame, the one latest in enum order is kept.
			foreach(KeyCode code in System.Enum.GetValues(typeof(KeyCode))){
				if(Input.GetKeyDown(code)){
					currentCode = code;
					drawVisuals(code);
				}
			}
		}
	}
	
	public void Init(string controlsName, string controlsDescription, string displayName){
		currentControlsName = controlsName;
		currentDisplayName = displayName;
		currentControlsDescription = controlsDescription;
		// The candidate starts at the stored key, so confirming without a new press keeps the old
		// binding.
		currentCode = KeyButton.getValue(controlsName);
		
		drawVisuals(currentCode);
	}
	
	void drawVisuals(KeyCode code){
		optionNameText.text = "<size=37>"+currentDisplayName+"|</size><i>"+currentControlsDescription+"</i>\n" + "<color=red>Press any key...</color>";
		currentKeyText.text = code.ToString();
	}
}
