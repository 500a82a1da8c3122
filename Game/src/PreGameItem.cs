/*
 * Tracks which of the three pre-game purchases were chosen and applies them when play starts.
 * SetUse marks choices by index or by item id. CheckPreGameItem, when something is marked, spends
 * one of each chosen item, after which UseGameEndItem turns random board cells into bombs or
 * EatAColor blocks with a particle effect and clears the selection.
 */
using UnityEngine;

public class PreGameItem: SingletonClass<PreGameItem>{
	/// <summary>
	/// Indices into useList follow the order of this array.
	/// </summary>
	public readonly PurchasedItem[] Items = new PurchasedItem[]{
		PurchasedItem.ItemPreGame_AddBomb,
		PurchasedItem.ItemPreGame_AddEatColor,
		PurchasedItem.ItemPreGame_ExtraScore
	};

	private bool[] useList;
	
	// 已处理
	private bool isClear = true;

	public PreGameItem() {
		Clear();
	}

	public void Clear() {
		useList = new bool[Items.Length];
		isClear = true;
	}

	public void SetUse(int index, bool use) {
		useList[index] = use;
		isClear = false;
	}

	public void SetUse(PurchasedItem id) {
		for (int i=0;i<Items.Length;i++) {
			if (Items[i] == id) {
				useList[i] = true;
				isClear = false;
				break;
			}
		}
	}
	
	public bool IsUse(int index) {
		return useList[index];
	}

	public void CheckPreGameItem() {
		// Returns immediately when nothing has been marked since the last Clear, so a repeated
		// call spends no items.
		if (isClear) {
			return;
		}
		for (int i=0;i<useList.Length;i++) {
			if (useList[i]) {
				GameUserItemManager.Instance.UseItem(Items[i], 1);
			}
		} 
		UseGameEndItem();
		isClear = true;
	}

	public void UseGameEndItem() {
		CapBlock[,] blocks = GameLogic.Singleton.GetBlocks();

		Transform root = null;
		if (useList.Length>0) {
			root = GameState.Instance.GameArea.transform.FindChild("CapsPool/GameEffectPool");
		}

		BlockAreaGame board = GameLogic.Singleton;
		for (int i=0;i<useList.Length;i++) {
			if (!useList[i]) {
				continue;
			}
			switch (Items[i]) {
			// AddBomb turns two random cells into Bomb2; ExtraScore below turns one cell into
			// Bomb3 and another into EatAColor.
			case PurchasedItem.ItemPreGame_AddBomb:
				for (int j=0;j<2;j++) {
					Position pos = GameLogic.Singleton.FindPregameItemRandPos();
					if (pos.IsAvailable()) {
						blocks[pos.x, pos.y].ChangeColor(TBlockColor.Bomb2);
					}
					FlyEffectManager.Singleton.AddPartileWithScale("PreGameItemEffect", null, board.GetXPos(pos.x), board.GetYPos(pos.x,pos.y), root, 0, 1, Vector3.one);
				}
				break;
			case PurchasedItem.ItemPreGame_AddEatColor:
				Position eatColorPos = GameLogic.Singleton.FindPregameItemRandPos();
				if (eatColorPos.IsAvailable()) {
					blocks[eatColorPos.x, eatColorPos.y].ChangeColor(TBlockColor.EatAColor);
				}
				FlyEffectManager.Singleton.AddPartileWithScale("PreGameItemEffect", null, board.GetXPos(eatColorPos.x), board.GetYPos(eatColorPos.x,eatColorPos.y), root, 0, 1, Vector3.one);
				break;
			case PurchasedItem.ItemPreGame_ExtraScore:
				Position extraPos = GameLogic.Singleton.FindPregameItemRandPos();
				if (extraPos.IsAvailable()) {
					blocks[extraPos.x, extraPos.y].ChangeColor(TBlockColor.Bomb3);
				}
				FlyEffectManager.Singleton.AddPartileWithScale("PreGameItemEffect", null, board.GetXPos(extraPos.x), board.GetYPos(extraPos.x,extraPos.y), root, 0, 1, Vector3.one);

				extraPos = GameLogic.Singleton.FindPregameItemRandPos();
				if (extraPos.IsAvailable()) {
					blocks[extraPos.x, extraPos.y].ChangeColor(TBlockColor.EatAColor);
				}
				FlyEffectManager.Singleton.AddPartileWithScale("PreGameItemEffect", null, board.GetXPos(extraPos.x), board.GetYPos(extraPos.x,extraPos.y), root, 0, 1, Vector3.one);
				break;
			}
		}
		
		// Clear resets useList and isClear, leaving an empty selection for the next game.
		Clear();
	}
}
