/*
 * Binds a button to one key field of Controls by name. Clicking opens the key listener panel for
 * that field, and the label shows the field's current key. Fields are read and written by
 * reflection on public static fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection; 

[RequireComponent (typeof(Button))]

public class KeyButton : MonoBehaviour {

	public string controlsName;
	public KeyListener keyListenerPanel;

	public bool gameButton = false;
	public bool requireOtherKey;
	
	void Start () {
		gameObject.GetComponent<Button>().onClick.AddListener(()=>{
			keyListenerPanel.gameObject.SetActive(true);
			// Takes the tooltip text and label from the parent object, which must carry
			// TextTooltip and Text.
			keyListenerPanel.Init(controlsName,gameObject.transform.parent.GetComponent<TextTooltip>().text ,gameObject.transform.parent.GetComponent<Text>().text);
		});
		
		updateVisuals();
	}

	public void updateVisuals(){

		gameObject.GetComponentInChildren<Text>().text = getValue(controlsName).ToString();

	}


	public static KeyCode getValue(string controlsName){

		FieldInfo f;

		f = typeof(Controls).GetField(controlsName);

		// An unknown name yields KeyCode 0, which is None.
		if(f == null) { print(controlsName + " does not exist!"); return 0; }
		
		return (KeyCode)f.GetValue(null);
	}

	public static void setValue(KeyCode value,string controlsName){

		FieldInfo f;

		f = typeof(Controls).GetField(controlsName);

		if(f == null) { print(controlsName + " does not exist!"); return; }
		


		f.SetValue(null,value);
	}
}
