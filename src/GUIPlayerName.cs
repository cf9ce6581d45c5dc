using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Avatar editing and name editing exclude each other; m_isEditing covers both, and the overlay is
/// only up while one is open.
/// </summary>
public class GUIPlayerName : MonoBehaviour {
	public bool online;
	public GameObject overlay;
	public GUIButton overlayButton;

	[Header("Avatar")]
	public UISprite avatarSprite;
	public GUIButton avatarEditButton;
	public GUITransition avatarEditTransition;
	public UIGrid avatarGrid;
	public GUIElement_HubPlayerAvatar avatarPrefab;

	[Header("Name")]
	public UIInput nameInput;
	public GUIButton nameEditButton;
	public GUITransition recentNamesTransition;
	public UIWidget recentNamesBackground;
	public GUIElementList recentNamesList;
	public int recentNamesBaseHeight = 200;
	public int recentNamesMaxCount = 4;

	public System.Action EditStarted;
	public System.Action EditStopped;
	public System.Action<Item> AvatarChanged;
	public System.Action<string> NameChanged;

	public bool IsEditing {
		get {
			return m_isEditing;
		}
	}

	private List<GUIElement_HubPlayerAvatar> m_avatars = new List<GUIElement_HubPlayerAvatar>();
	
	private bool m_nameInputIsModified = false;
	private bool m_isEditing;

	public void StopEditing() {
		if (m_isEditing) {
			// The avatar button's selected state tells which editor is open.
			if (avatarEditButton.IsSelected) {
				StopEditingAvatar();
			} else {
				StopEditingName();
			}
		}
	}

	public void OnNameInputSelected() {
		StartEditingName();
	}

	public void OnNameInputDeselected() {
		StopEditingName();
	}

	public void OnNameInputModified() {
		m_nameInputIsModified = true;

		// Surrogate pairs are removed on each change, and the value is only written back when it
		// differs to avoid setting the same text again.
		string filtered = StringUtils.StripUnicodeSurrogates(nameInput.value);
		if (filtered != nameInput.value) {
			nameInput.value = filtered;
		}
	}

	public void OnNameInputSubmitted() {
		StopEditingName();
	}

	private void OnOverlayClicked(GUIButton button) {
		StopEditing();
	}

	private void OnAvatarEditClicked(GUIButton button) {
		if (button.IsSelected) {
			// The other editor is closed first, since Start returns early while m_isEditing is
			// set.
			if (m_isEditing) {
				StopEditing();
			}

			StartEditingAvatar();
		} else {
			StopEditingAvatar();
		}
	}

	private void OnAvatarClicked(GUIButton button) {
		GUIElement_HubPlayerAvatar playerAvatar = m_avatars.Find(delegate(GUIElement_HubPlayerAvatar a) {
			return a.button == button;
		});

		// The avatar is saved and the icon updated before the editor closes and the handler runs.
		SetNewAvatar(playerAvatar.Avatar);
		avatarSprite.spriteName = playerAvatar.Avatar.iconName;
		if (AvatarChanged != null) {
			AvatarChanged(playerAvatar.Avatar);
		}

		StopEditingAvatar();
	}

	private void OnNameEditClicked(GUIButton button) {
		if (button.IsSelected) {
			if (m_isEditing) {
				StopEditing();
			}
			
			StartEditingName();
		} else {
			StopEditingName();
		}
	}
	
	private void StartEditingAvatar() {
		if(m_isEditing)
			return;

		m_isEditing = true;
		
		// Coming straight from name editing, a typed name is saved before that editor is hidden.
		if(nameEditButton.IsSelected) {
			// we came directly from the name editing so we have to save its state as well
			if (m_nameInputIsModified) {
				SetNewPlayerName(nameInput.value);
			}
			
			nameEditButton.IsSelected = false;
			recentNamesTransition.Hide();
		}

		ItemSet avatarSet = ItemManager.Instance.GetItemSet("avatar");

		foreach (var item in avatarSet.items) {
			// Avatar elements are reused across openings and only made for items not seen before;
			// locked items that are not available are skipped.
			if (item.IsAvailable || item.Unlocked) {
				GUIElement_HubPlayerAvatar playerAvatar = m_avatars.Find(delegate(GUIElement_HubPlayerAvatar a) {
					return a.Avatar == item;
				});

				if (!playerAvatar) {
					// if it's not in the list, create one
					GameObject avatarObject = NGUITools.AddChild(avatarGrid.gameObject, avatarPrefab.gameObject);
					playerAvatar = avatarObject.GetComponent<GUIElement_HubPlayerAvatar>();
					m_avatars.Add(playerAvatar);

					playerAvatar.button.Clicked += OnAvatarClicked;
				}

				playerAvatar.Setup(item);
			}
		}

		avatarGrid.Reposition();

		avatarEditTransition.Show();

		Item currentAvatar = GetCurrentPlayerAvatar();
		GUIElement_HubPlayerAvatar selectedPlayerAvatar = m_avatars.Find(delegate(GUIElement_HubPlayerAvatar a) { return a.Avatar == currentAvatar; });
		if (!selectedPlayerAvatar) {
			// default to first
			selectedPlayerAvatar = m_avatars[0];
		}

		UICamera.selectedObject = selectedPlayerAvatar.gameObject;
		overlay.SetActive(true);

		if (EditStarted != null) {
			EditStarted();
		}
	}

	public void StopEditingAvatar() {
		if (m_isEditing) {
			m_isEditing = false;

			avatarEditButton.IsSelected = false;
			avatarEditTransition.Hide();

			UICamera.selectedObject = avatarEditButton.gameObject;
			overlay.SetActive(false);

			if (EditStopped != null) {
				EditStopped();
			}
		}
	}

	private void StartEditingName() {
		if (m_isEditing) {
			return;
		}

		m_isEditing = true;

		if (avatarEditButton.IsSelected) {
			avatarEditButton.IsSelected = false;
			avatarEditTransition.Hide();
		}
		
		// The recent names list is only rebuilt when the name button was already selected before
		// this call.
		bool wasRecentNamesShowing = nameEditButton.IsSelected;
		nameEditButton.IsSelected = true;
		m_nameInputIsModified = false;

		if (wasRecentNamesShowing) {
			recentNamesList.ClearElements();

			// Element 0 is always the custom entry for typing a new name;
			// OnRecentPlayerNameClicked depends on that index.
			GUIElement_RecentPlayer customRecentPlayer = recentNamesList.AddElement<GUIElement_RecentPlayer>();
			customRecentPlayer.SetupCustom();
			customRecentPlayer.button.Clicked = OnRecentPlayerNameClicked;

			string currentPlayerName = GetCurrentPlayerName();
			
			if (online) {
				foreach (OnlineAccount account in OnlineAccount.Instances) {
					if (account.IsLinked) {
						// Online shows linked accounts; offline shows saved names other than the
						// current one.
						AddRecentPlayer(account.iconName, account.AccountName);
					}
				}
			} else {
				foreach (string playerName in SaveGameManager.RecentPlayerNames) {
					if (playerName != currentPlayerName) {
						AddRecentPlayer(null, playerName);
					}
				}
			}
		}

		// More than the custom entry means there are recents to offer; otherwise the input is
		// cleared and focused for typing.
		if (recentNamesList.ElementCount > 1) {
			recentNamesList.UpdateElementPositions();
			// The background grows with the list, e.g. a base of 200 plus 150 of elements gives
			// 350.
			recentNamesBackground.height = recentNamesBaseHeight + (int)Mathf.Abs(recentNamesList.AccumulatedSizeOffset.y);
			recentNamesTransition.Show();

			// gotta select the first entry
			GUIButton firstSelectableElement = recentNamesList.GetElementAt<GUIElement_RecentPlayer>(0).button;
			UICamera.selectedObject = firstSelectableElement.gameObject;
		} else {
			// if we don't have any recents just focus on the text box
			nameInput.value = string.Empty;
			nameInput.isSelected = true;
		}

		overlay.SetActive(true);

		if (EditStarted != null) {
			EditStarted();
		}
	}

	private void AddRecentPlayer(string iconName, string playerName) {
		// The custom entry counts toward recentNamesMaxCount, so at most max minus 1 names are
		// listed.
		if (recentNamesList.ElementCount >= recentNamesMaxCount) {
			return;
		}

		GUIElement_RecentPlayer recentPlayer = recentNamesList.AddElement<GUIElement_RecentPlayer>();
		recentPlayer.Setup(iconName, playerName);
		recentPlayer.button.Clicked = OnRecentPlayerNameClicked;
	}
	
	private void StopEditingName() {
		if (m_isEditing) {
			m_isEditing = false;

			nameInput.isSelected = false;
			// Only a name that was typed is saved; just opening and closing leaves it alone.
			if (m_nameInputIsModified) {
				SetNewPlayerName(nameInput.value);
			}

			nameEditButton.IsSelected = false;
			recentNamesTransition.Hide();
		
			UICamera.selectedObject = nameEditButton.gameObject;
			overlay.SetActive(false);

			if (EditStopped != null) {
				EditStopped();
			}
		}
	}

	private void OnRecentPlayerNameClicked(GUIButton button) {
		if (recentNamesTransition.IsShowing) {
			// Picking an entry clears the modified flag so StopEditingName does not save the input
			// over the picked name.
			m_nameInputIsModified = false;

			int elementIndex = recentNamesList.FindElementIndex<GUIElement_RecentPlayer>(delegate(GUIElement_RecentPlayer e) {
				return e.button == button;
			});

			if (elementIndex == 0) {
				// add a new player name
				recentNamesTransition.Hide();
				nameInput.value = string.Empty;
				nameInput.isSelected = true;
			} else {
				GUIElement_RecentPlayer element = recentNamesList.GetElementAt<GUIElement_RecentPlayer>(elementIndex);
				SetNewPlayerName(element.nameLabel.text);

				StopEditingName();
			}
		}
	}

	private string GetCurrentPlayerName() {
		if (online) {
			return OnlineManager.Instance.PlayerName;
		} else {
			return SaveGameManager.LocalPlayerName;
		}
	}

	private void SetNewPlayerName(string newPlayerName) {
		if (online) {
			OnlineManager.Instance.PlayerName = newPlayerName;
		} else {
			// Offline, a blank or space-only name is refused and the saved name is put back in the
			// input; online names are sent as they are.
			if (!string.IsNullOrEmpty(newPlayerName.Trim(new[] { ' ' }))) {
				SaveGameManager.AddRecentPlayerName(newPlayerName);
				SaveGameManager.LocalPlayerName = newPlayerName;
			} else {
				newPlayerName = SaveGameManager.LocalPlayerName;
			}
		}

		nameInput.value = newPlayerName;

		if (NameChanged != null) {
			NameChanged(newPlayerName);
		}
	}

	private Item GetCurrentPlayerAvatar() {
		string avatarName = online ? OnlineManager.Instance.PlayerAvatar : SaveGameManager.LocalPlayerAvatarName;

		ItemSet avatarSet = ItemManager.Instance.GetItemSet("avatar");
		if (!string.IsNullOrEmpty(avatarName)) {
			Item avatarItem = ListUtils.Find(avatarSet.items, i => i.name == avatarName);
			if (avatarItem) {
				return avatarItem;
			}
		}

		// An unset or unknown saved avatar falls back to the set's default.
		return avatarSet.DefaultItem;
	}

	private void SetNewAvatar(Item avatar) {
		if (online) {
			OnlineManager.Instance.PlayerAvatar = avatar.name;
		} else {
			SaveGameManager.LocalPlayerAvatarName = avatar.name;
		}
	}

	private void OnEnable() {
		// The fields are only filled once the save data and item manager exist; the overlay is
		// always hidden.
		if (SaveGameManager.IsInstantiated && ItemManager.Instance) {
			nameInput.value = GetCurrentPlayerName();
			avatarSprite.spriteName = GetCurrentPlayerAvatar().iconName;
		}

		overlay.SetActive(false);
	}

	private void OnDisable() {
		StopEditing();
	}

	private void Awake() {
		overlayButton.Clicked += OnOverlayClicked;
		avatarEditButton.Clicked += OnAvatarEditClicked;
		nameEditButton.Clicked += OnNameEditClicked;
	}
}
