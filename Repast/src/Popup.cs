using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup that can display a headline and a message. It can also have a list of buttons.
/// By calling Popup.Show a default popup will show up. But it is also possible to instantiate a custom popup if a popup is
/// in the resources folder.
/// </summary>
public class Popup : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI textHeadline = default;
	
	[SerializeField]
	private TextMeshProUGUI textBody = default;
	
	[SerializeField]
	private CanvasGroup canvasGroup = default;

	[SerializeField]
	private RectTransform contentParent = default;

	[SerializeField]
	private Transform buttonParent = default;

	[SerializeField]
	private Button buttonTemplate = default;

	[SerializeField]
	private Button buttonCancel = default;

	[SerializeField]
	private Animator animator = default;

	/// <summary>
	/// Creates an instance of the popup using the given headline and message. The popup will be instatiated and it will show up with "Ok" button
	/// that automatically closes it self. The callback will be called after closing the popup.
	/// </summary>
	public static void Show(string headline, string message, Action callback = null)
	{
		// Only one button is added, and it closes the popup after running the callback.
		var buttons = new Dictionary<string, Action>
		{
			{"Ok", callback},
		};
		Show(headline, message, buttons);
	}
	
	/// <summary>
	/// If you want to add more buttons you can ask the created popup to add more buttons, but if you want to add more
	/// buttons right from the beginning you can use this function to create the popup. You have to give a dictionary with
	/// a text for the button and an action that should be performed after clicking the button. Close will be called
	/// automatically after an action ist called.
	/// </summary>
	public static void Show(string headline, string message, IDictionary<string, Action> buttons)
	{
		var popup = Create(headline, message);
		if (buttons != null)
		{
			foreach (var button in buttons)
			{
				popup.AddButton(button.Key, button.Value);
			}
		}
		// Redundant with Create, but it keeps this overload free of a cancel button.
		popup.buttonCancel.gameObject.SetActive(false);
		popup.Open();
	}
	
	/// <summary>
	/// If you have your own content object in canvas but you want to use them as a popup, you can create a Popup with this function.
	/// The predefined fields like the headline, body or buttons will be deactivated and the given object will be moved into the popup
	/// as a child.
	/// An Ok button will be set so that you can close the popup by pressing on it but you could also just call popup.Close to close it
	/// without the button click from the ui. Callback will be called after closing the popup.
	/// </summary>
	public static void Show(RectTransform customContent, Action callback = null)
	{
		
		var buttons = new Dictionary<string, Action>
		{
			{"Ok", callback}
		};
		Show(customContent, buttons);
	}
	
	/// <summary>
	/// The buttons you give will be added to the popup. Given callbacks will be called before closing the popup after clicking the buttons.
	/// </summary>
	public static void Show(RectTransform customContent, IDictionary<string, Action> buttons)
	{
		var popup = Create(customContent);
		popup.buttonCancel.gameObject.SetActive(false);
		if (buttons != null)
		{
			foreach (var button in buttons)
			{
				popup.AddButton(button.Key, button.Value);
			}
		}

		popup.Open();
	}

	public static void ShowWithCancel(string headline, string message, Action onCancel = null)
	{
		ShowWithCancel(headline, message, null, onCancel);
	}
	
	public static void ShowWithCancel(string headline, string message, IDictionary<string, Action> buttons, Action onCancel)
	{
		var popup = Create(headline, message);
		if (buttons != null)
		{
			foreach (var button in buttons)
			{
				popup.AddButton(button.Key, button.Value);
			}
		}
		// Cancel is enabled after the buttons are added, so the given buttons come first and
		// Cancel gets its own listener.
		popup.EnableCancelButton(onCancel);
		popup.Open();
	}
	
	public static void ShowWithCancel(RectTransform customContent, Action onCancel = null)
	{
		ShowWithCancel(customContent, null, onCancel);
	}

	public static void ShowWithCancel(RectTransform customContent, IDictionary<string, Action> buttons, Action onCancel)
	{
		var popup = Create(customContent);
		if (buttons != null)
		{
			foreach (var button in buttons)
			{
				popup.AddButton(button.Key, button.Value);
			}
		}
		popup.EnableCancelButton(onCancel);
		popup.Open();
	}
	
	/// <summary>
	/// Will create a popup but addes no buttons at all.
	/// </summary>
	public static Popup Create(string headline, string message, string resourcesPath = "CanvasPopup")
	{
		var popupPrefab = Resources.Load<Popup>(resourcesPath);
		if (popupPrefab == null)
		{
			Debug.LogError("Could not find a popup prefab in Resources, did you setup the popup system using Popup.Show or Popup.Create?");
		}
		// If the prefab is missing, the error above is logged but Instantiate still runs with
		// null.
		var popup = Instantiate(popupPrefab);
		popup.textHeadline.text = headline;
		popup.textBody.text = message;
		// The cancel button starts hidden; only EnableCancelButton shows it again.
		popup.buttonCancel.gameObject.SetActive(false);
		return popup;
	}
	
	/// <summary>
	/// Returns a popup with no custom elements. Just moves the RectTransform you gave into the popup as first child and deactivates all other elements.
	/// You can add buttons or call Open to open the popup. To close the popup call popup.Close.
	/// </summary>
	public static Popup Create(RectTransform customContent, string resourcesPath = "CanvasPopup")
	{
		// Empty texts are set only to satisfy Create; both text objects are hidden below.
		var popup = Create("", "", resourcesPath);

		//if the user adds a content without layout element we need one, otherwise the size would be 0 and the content could have a size of 0,0,0
		if (customContent.GetComponent<LayoutElement>() == null)
		{
			// Without a LayoutElement the layout group could size the content to zero; the
			// preferred size is taken from its current rect, e.g. a 300x200 rect keeps 300x200.
			var element = customContent.gameObject.AddComponent<LayoutElement>();
			element.preferredHeight = customContent.rect.height;
			element.preferredWidth = customContent.rect.width;
		}

		// add content
		customContent.SetParent(popup.contentParent, false);
		// First sibling keeps the custom content above the hidden headline and body inside
		// contentParent.
		customContent.SetAsFirstSibling();
		
		// deactivate all other content
		popup.textHeadline.gameObject.SetActive(false);
		popup.textBody.gameObject.SetActive(false);
		popup.buttonCancel.gameObject.SetActive(false);
		return popup;
	}
	
	/// <summary>
	/// Adds a button with the given text and a functions that should be called after the button was clicked.
	/// The close function of the popup will be called after the button was pressed.
	/// </summary>
	public Button AddButton(string text, Action callback)
	{
		return AddButton(text, buttonTemplate, callback);
	}
	
	/// <summary>
	/// Same as AddButton(string, Action), but with own button prefab. Button prefab needs to have a TextMeshProUGUI component.
	/// </summary>
	public Button AddButton(string text, Button prefabOverride, Action callback)
	{
		var newButton = Instantiate(prefabOverride);
		// The prefab must hold a TextMeshProUGUI in its children, otherwise this line throws.
		newButton.GetComponentInChildren<TextMeshProUGUI>().text = text;
		newButton.transform.SetParent(buttonParent, false);
		// The template may be inactive in the prefab, so each copy is activated explicitly.
		newButton.gameObject.SetActive(true);
		// The caller's callback runs before Close, so it still sees the popup alive; a null
		// callback only closes the popup.
		newButton.onClick.AddListener(() =>
		{
			callback?.Invoke();
			Close();
		});
		// The button row is shown only once a button exists, so a popup without buttons has no
		// empty row.
		buttonParent.gameObject.SetActive(true);
		return newButton;
	}
	
	public void EnableCancelButton(Action onCancel)
	{
		buttonCancel.gameObject.SetActive(true);
		// The cancel action runs before Close, the same order as the other buttons; each call adds
		// another listener, so calling this twice runs onCancel twice.
		buttonCancel.onClick.AddListener(() => { onCancel?.Invoke();
			Close();
		});
	}

	/// <summary>
	/// Opens a popup with the given animation.
	/// </summary>
	public void Open()
	{
		// Play uses the state named "Open", which the animator controller must contain.
		animator.Play("Open");
	}

	/// <summary>
	/// Closes the popup.
	/// </summary>
	public void Close()
	{
		//make sure we block the ui to prevent multiple clicks on buttons
		canvasGroup.interactable = false;
		// Setting interactable false stops a second click from running another callback or a
		// second Close before the object is destroyed.
		animator.Play("Close");

		// destroy once the close animation had enough time to finish
		var closeAnimation = animator.runtimeAnimatorController.animationClips.First(a => a.name == "Close");
		// The delay equals the "Close" clip length, so destruction waits for the animation; First
		// throws if the controller has no clip named "Close".
		Destroy(gameObject, closeAnimation.length);
	}
}
