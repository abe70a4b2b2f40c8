/*
 * Holds editor-assigned sprite arrays found through the GameController object: attr_holder and
 * sabao_holder are indexed by attribute id, times_number by decimal digit.
 */
using UnityEngine;

public class SpriteHolder : MonoBehaviour {
	// 属性画像の数
	private const int ATTRIBUTE_NUM 	= 4;
	// ドロップ画像の数
	private const int COLOR_NUM 		= 4;
	// 数字のスプライトシートから数字の数
	private const int NUMBER_NUM		= 13;
	
	//属性画像格納
	public Sprite[] attr_holder 		= new Sprite[ATTRIBUTE_NUM];
	//ドロップの色保存
	public Sprite[] color_holder		= new Sprite[ COLOR_NUM ];
	//数のホルダー
	public Sprite[] number_holder		= new Sprite[ NUMBER_NUM ];

	// (Sabao...　ゲームスクリーンでのシャボンの画像)
	public Sprite[] sabao_holder		= new Sprite[ATTRIBUTE_NUM];
	public Sprite[] card_f_holder		= new Sprite[ATTRIBUTE_NUM];
	public Sprite[] card_b_holder		= new Sprite[ATTRIBUTE_NUM];
	public Sprite[] next_color			= new Sprite[ATTRIBUTE_NUM];

	// バトルで出てくる倍数の書いた画像
	public Sprite[] times_number		= new Sprite[11];
	// コンボ数の数字
	public Sprite[] combo_num_holder	= new Sprite[ NUMBER_NUM ];

	public Sprite[] game_end			= new Sprite[ 12 ];

	public Sprite[] drop_holder			= new Sprite[ 4 ];

	public Sprite[] treasure_box		= new Sprite[ 2 ];

}
