using System.Collections.Generic;
using UnityEngine;

// アイテムの解説文
[System.Serializable]
public class ItemData {
	public string sprite_name;
	public string text;
}

[System.Serializable]
public class ItemDataList : List<ItemData> {
}

[System.Serializable]
public class ItemSetting {
	public ItemDataList data;
}

/// <summary>
/// The item boxes of the bottom bar. A got item goes into the first empty box; a tap on a box
/// selects its item, and a tap on the selected one asks for its close-up (item_state name + "_up").
/// </summary>
public class ItemManager : MonoBehaviour {

	public UISprite[] item_sprite;
	public ItemSetting item_setting;

	// 各ボックスのアイテム名
	public string[] box_state { get; set; }

	// 選択中のアイテム
	public string item_state { get; set; } = string.Empty;

	// 初期化
	public void InitItem() {
		box_state = new string[item_sprite.Length];
		for( int i = 0; i < item_sprite.Length; i++ ) {
			SetBox( i, string.Empty );
		}
		item_state = string.Empty;
		ItemBtnActive( true );
	}

	// アイテムを空いているボックスへ( use は鳴らすかどうかで、ここでは使わない )
	public void ItemEnable( string item_name, bool use = true ) {
		for( int i = 0; i < box_state.Length; i++ ) {
			if( box_state[i] == string.Empty ) {
				SetBox( i, item_name );
				return;
			}
		}
	}

	// アイテムをボックスから外す
	public void ItemDisable( string item_name ) {
		for( int i = 0; i < box_state.Length; i++ ) {
			if( box_state[i] == item_name ) {
				SetBox( i, string.Empty );
			}
		}
		if( item_state == item_name || item_state == item_name + "_up" ) {
			item_state = string.Empty;
		}
	}

	// ボックスのタップ( 選択中をもう一度で拡大 )
	public void ChangeItemState( int num ) {
		if( box_state[num] == string.Empty ) {
			item_state = string.Empty;
		} else if( item_state == box_state[num] ) {
			item_state = box_state[num] + "_up";
		} else {
			item_state = box_state[num];
		}
	}

	// ボックスのタップ可否
	public void ItemBtnActive( bool enable ) {
		for( int i = 0; i < item_sprite.Length; i++ ) {
			item_sprite[i].GetComponent<Collider2D>().enabled = enable;
		}
	}

	private void SetBox( int num, string item_name ) {
		box_state[num] = item_name;
		item_sprite[num].spriteName = item_name;
		item_sprite[num].gameObject.SetActive( item_name != string.Empty );
	}
}
