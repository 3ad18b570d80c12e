using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the Quit and Cancel buttons of the exit dialog by object name.
/// </summary>
public class QuitButtonListener : MonoBehaviour {
		
		// Use this for initialization
		void Start () {
				
				GetComponent<Button>().onClick.AddListener(() => OnClick(gameObject.name));
		}
		
		// Update is called once per frame
		void Update () {
				
		}
		
		private void OnClick(string name){
				
				switch(name){
				case "Quit":
						Application.Quit();
						break;
				case "Cancel":
						// Cancel destroys the whole dialog by its root object.
						Destroy(transform.root.gameObject);
						break;
				}
				
				
				
		}
}
