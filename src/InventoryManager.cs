/*
 * Singleton that counts collected blocks, draws a strip of six item slots in the top-right corner,
 * and shows a centred block picker. Drawing comes through GUIDrawer calling OnDGUI. The inventory
 * list holds a count for every listable block, and ownedBlocks mirrors only the nonzero counts so
 * the picker lists just what the player holds. Add and remove keep the two lists in step.
 * Selecting an item switches which held object is active, opens or closes the picker, and reports
 * the result to the network manager.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility = Mivalix.HammerTeam.Utility;

public class InventoryManager : MonoBehaviour, IGUI {
	public static InventoryManager me;

	public GUISkin skin;

	public GameObject sword;
	public GameObject bow;
	public GameObject pickaxe;
	public GameObject mace;

	public SelectableItem selectedItem;
	public Texture2D[] items;
	public Texture2D itemBackground;
	public Texture2D selectedItemBackground;

	/// <summary>
	/// The screen width is divided into this many slot widths; at 20, each slot is a square of
	/// width / 20.
	/// </summary>
	public float itemBlocks = 20f;
	
	private bool showBlockSelectionGUI = false;
	private bool showInventoryGUI = true;
	private Rect inventoryRect;
	private Vector2 scrollPosition = Vector3.zero;
	
	/// <summary>
	/// Slot i is highlighted when i equals the selected item's enum value, so the slot order
	/// follows SelectableItem.
	/// </summary>
	private Rect[] itemRects = new Rect[6];
	/// <summary>
	/// SortedList keeps names in order and allows access by index. Every listable name is present,
	/// even at zero.
	/// </summary>
	private SortedList<string, byte> inventory = new SortedList<string, byte>();
	/// <summary>
	/// Holds only names with a count above zero. Its index order drives the picker grid.
	/// </summary>
	private SortedList<string, byte> ownedBlocks = new SortedList<string, byte>();
	private List<global::Block> blocks = new List<global::Block>();
	
	void Awake() {
		me = this;
		// BlockSet.instance must be ready before this Awake runs. A repeated listable name would
		// make Add throw.
		blocks = BlockSet.instance.GetBlocks();
		// Fill inventory with blocks
		for (int j = 0; j < blocks.Count; j++) {
			if (blocks[j].IsListable()) {
				inventory.Add(blocks[j].name, 0);
			}
		}

		CalculateRectangles();

		GUIDrawer.Register(this);
	}
	
	void OnDestroy() {
		GUIDrawer.Unregister(this);
	}
	
	void Update() {

	}
	
	/// <summary>
	/// Keys are kept and only counts are zeroed, so AddToInventory still recognises every block
	/// afterwards.
	/// </summary>
	public void Clear() {
		ownedBlocks.Clear();
		for (int j = 0; j < inventory.Count; j++) {
			inventory[inventory.Keys[j]] = 0;
		}
	}
	
	void CalculateRectangles() {
		// Example: a 1920-wide screen gives width 96 and left 1920 − 6·96 = 1344, so the slots
		// span x 1344 to 1920 at the top.
		float width = Screen.width * (1f / itemBlocks);
		float left = Screen.width - (itemRects.Length * width);
		float top = 0;
		
		// Rectangles for the actual items in the inventory
		for (int i = 0; i < itemRects.Length; i++) {
			itemRects[i] = new Rect(left + (i * width), top, width, width);
		}

		inventoryRect = new Rect(left, top, width * itemRects.Length, width);
	}
	
	public void OnDGUI(bool sizeChanged) {
		if (sizeChanged) {
			CalculateRectangles();
		}

		GUI.skin = skin;

		if (showInventoryGUI) {
			for (int i = 0; i < itemRects.Length; i++) {
				// The highlight is drawn first so the item icon sits on top. items must hold at
				// least six textures.
				if (i == (int)selectedItem) {
					GUI.DrawTexture(itemRects[i], selectedItemBackground);
				}
				GUI.DrawTexture(itemRects[i], items[i]);
			}
		}
		
		if (showBlockSelectionGUI) {
			GUI.skin.window.fontSize = DGUI.FontSizeLarge;
			GUI.skin.window.padding.top = 2 * DGUI.FontSizeLarge;
			GUI.skin.window.contentOffset = new Vector2(0f, -1.75f * DGUI.FontSizeLarge);
			// Window size is 43.5% by 60% of the screen, centred; its padding and title offset
			// scale with the large font size.
			Rect rect = new Rect(0f, 0f, Screen.width * 0.435f, Screen.height * 0.6f);
			rect.center = new Vector2(Screen.width, Screen.height) / 2f;
			GUILayout.Window(0, rect, DoInventoryWindow, "Inventory");
		}

	}
	
	/* Set toggle functions */
	
	public void ToggleInventoryGUI(bool isOn) {
		showInventoryGUI = isOn;
		showBlockSelectionGUI = false;
	}
	
	public void SelectItem(SelectableItem item) {
		SelectItem((int)item);
	}

	/// <summary>
	/// Every path ends by telling the network manager the item now selected, so after a nested
	/// SelectItem call the last update matches it.
	/// </summary>
	public void SelectItem(int i) {
		selectedItem = (SelectableItem)i;
		PlayerManager.me.StopAllActionAnimations();
		switch (selectedItem) {
			case SelectableItem.BowArrow:
				bow.SetActive(true);
				sword.SetActive(false);
				pickaxe.SetActive(false);
				mace.SetActive(false);
				ToggleBlockSelectionGUI(false);
				break;
			case SelectableItem.Sword:
				sword.SetActive(true);
				bow.SetActive(false);
				pickaxe.SetActive(false);
				mace.SetActive(false);
				ToggleBlockSelectionGUI(false);
				break;
			case SelectableItem.Pickaxe:
				pickaxe.SetActive(true);
				bow.SetActive(false);
				sword.SetActive(false);
				mace.SetActive(false);
				ToggleBlockSelectionGUI(false);
				break;
			case SelectableItem.QuickBlock:
				// With no block chosen and the picker closed, the nested call opens it and sends
				// its own network update before the outer one. If the picker is already open, the
				// item is only relabelled as SelectBlock.
				if (PlayerManager.me.GetSelectedBlock() == null) {
					if (!showBlockSelectionGUI) {
						SelectItem((int)SelectableItem.SelectBlock);
						ToggleBlockSelectionGUI(true);
					}
					else {
						selectedItem = SelectableItem.SelectBlock;
					}
				}
				else {
					ToggleBlockSelectionGUI(false);
				}
				break;
			case SelectableItem.SelectBlock:
				// Acts as a toggle. Closing falls back to Sword when nothing is chosen, or to
				// QuickBlock when a block is chosen.
				if (!showBlockSelectionGUI) {
					ToggleBlockSelectionGUI(true);
				}
				else {
					ToggleBlockSelectionGUI(false);
					if (PlayerManager.me.GetSelectedBlock() == null) {
						SelectItem((int)SelectableItem.Sword);
					}
					else {
						SelectItem((int)SelectableItem.QuickBlock);
					}
				}
				break;
			// Mace and Horse leave the picker's visibility as it is; Horse shows the bow object.
			case SelectableItem.Mace:
				bow.SetActive(false);
				sword.SetActive(false);
				pickaxe.SetActive(false);
				mace.SetActive(true);
				break;
			case SelectableItem.Horse:
				bow.SetActive(true);
				sword.SetActive(false);
				pickaxe.SetActive(false);
				mace.SetActive(false);
				break;
			case SelectableItem.None:
				bow.SetActive(false);
				sword.SetActive(false);
				pickaxe.SetActive(false);
				mace.SetActive(false);
				ToggleBlockSelectionGUI(false);
				break;
		}
		
		GameManager.me.networkManager.SelectItem((int)selectedItem);
	}
	
	public void ToggleBlockSelectionGUI(bool isOn) {
		showBlockSelectionGUI = isOn;
	}
	
	/* Interations with the GUI */
	
	public int IsTapInItemRect(Vector3 tapPosition) {
		// Returns the slot index, or -1 when the point is outside the strip or the strip is
		// hidden.
		if (Utility.IsInRect(tapPosition, inventoryRect) && showInventoryGUI) {
			for (int i = 0; i < itemRects.Length; i++) {
				if (Utility.IsInRect(tapPosition, itemRects[i])) {
					return i;
				}
			}
		}
		
		return -1;
	}
	
	/* Drawing the block selection window */

	void DoInventoryWindow(int windowID) {
		// The chosen block is read, drawn and written back on every GUI pass. A mouse-down that
		// misses the slots closes the picker and selects QuickBlock.
		Block selected = PlayerManager.me.GetSelectedBlock();
		selected = DrawBlockSet(ref scrollPosition, selected);
		PlayerManager.me.SetSelectedBlock(selected);
		if (Event.current.IsMouseDown(0)) {
			if (IsTapInItemRect(Input.mousePosition) == -1) {
				showBlockSelectionGUI = false;
				SelectItem((int)SelectableItem.QuickBlock);
			}
		}
	}

	Block DrawBlockSet(ref Vector2 scrollPosition, Block selected) {
		using (new ScrollView(ref scrollPosition)) {
			int i = 0;
			// Rows of five. Example: 7 owned blocks give two rows, the second with 2 blocks and 3
			// empty steps, because i grows on every step. With none owned, no rows are drawn.
			for (int y = 0; i < ownedBlocks.Count; y++) {
				using (new HorizontalLayout()) {
					for (int x = 0; x < 5; x++) {
						if (i < ownedBlocks.Count) {
							Block block = BlockSet.instance.FindBlock(ownedBlocks.Keys[i]);
							if (block != null) {
								// Keys[i] and Values[i] share an index, so each block is shown
								// with its own count.
								if (DrawBlockItem(block, block == selected && selected != null, ownedBlocks.Values[i])) {
									selected = block;
								}
							}
						}
						i++;
					}
				}
			}
		}
		return selected;
	}

	bool DrawBlockItem(Block block, bool selected, int amount) {
		// A square cell 1/12 of the screen wide. The selection box fills it before the preview is
		// drawn inside.
		Rect rect = GUILayoutUtility.GetAspectRect(1f, GUILayout.Width(Screen.width / 12f), GUILayout.Height(Screen.width / 12f));
		if (block != null) {
			if (selected) {
				GUI.Box(rect, GUIContent.none);
			}
			rect = RectUtils.ResizeAroundCenter(rect, -8, -8);
			bool result = block.DrawPreview(rect);

			// Draw amount
			skin.customStyles[10].fontSize = DGUI.FontSizeLarge;
			// A zero count shows no label.
			if (amount != 0) {
				GUI.Label(rect, "x"+amount.ToString(), skin.customStyles[10]);
			}
			return result;
		}
		return false;
	}
	
	/* Handle inventory items */
	
	public bool IsInInventory(string name) {
		// Unknown names and zero counts both return false.
		if (inventory.ContainsKey(name)) {
			if (inventory[name] > 0) {
				return true;
			}
		}
		return false;
	}
	
	public byte GetAmount(string name) {
		if (inventory.ContainsKey(name)) {
			return inventory[name];
		}

		return 0;
	}
	
	public byte AddToInventory(string name) {
		if (inventory.ContainsKey(name)) {
			// Counts are capped at 20, so adding at 20 leaves 20. Unknown names change nothing and
			// return 0.
			inventory[name] = (byte)Mathf.Min(inventory[name]+1, 20);
			
			if (ownedBlocks.ContainsKey(name)) {
				ownedBlocks[name] = inventory[name];
			}
			else {
				// A name missing from ownedBlocks had a count of 0, so after this add it enters at
				// 1.
				ownedBlocks.Add(name, 1);
			}

			return inventory[name];
		}
		
		return 0;
	}
	
	public byte RemoveFromInventory(string name) {
		if (inventory.ContainsKey(name)) {
			// Counts never go below 0. Reaching 0 removes the name from ownedBlocks so it leaves
			// the picker.
			inventory[name] = (byte)Mathf.Max(inventory[name]-1, 0);
			if (inventory[name] == 0) {
				ownedBlocks.Remove(name);
			}
			else {
				ownedBlocks[name] = inventory[name];
			}

			return inventory[name];
		}
		
		return 0;
	}

}
