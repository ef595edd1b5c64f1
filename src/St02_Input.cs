/*
 * Holds a code-entry puzzle. Each element cycles through input_max values on every press, and
 * shows its value by sprite, color, position or rotation. ToggleCheck joins the current values
 * into a string and compares it with answer_text, then fires the clear or faild UnityEvent. Once
 * solved, later checks are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class St02_Input : MonoBehaviour {

	public enum Mode
	{
		Sprite,
		Color,
		Position,
		Rotation
	}

	[SerializeField]
	private Mode mode;

	public int[] input_num {
		get;
		set;
	}

	[SerializeField]
	private GameObject[] input_objs;

	[SerializeField]
	private SpriteController[] change_sprt;

	[SerializeField]
	private Vector3[] change_transform;

	[SerializeField]
	private Color[] change_color;

	public string answer_text;

	public int input_max;
	public bool autocheck;

	bool clear_flg;

	[SerializeField]
	private UnityEvent clear;
	[SerializeField]
	private UnityEvent faild;

	void Start () {
		// input_num is null until Start runs, so no input should reach ToggleInput before then.
		input_num = new int[input_objs.Length];
	}

	public void ToggleInput(int num)
	{
		// 100 and 101 are command codes; any other num is an element index and must be within
		// input_objs.
		switch (num) {
		case 100:
			ToggleCheck ();
			break;
		case 101:
			TenkeyReset ();
			break;
		default:
			// Wraps around: with input_max 4 the values go 0, 1, 2, 3, 0.
			if (input_num [num] == input_max - 1) {
				input_num [num] = 0;
			} else {
				input_num [num]++;
			}
			ToggleElement (num);
			if (autocheck) {
				ToggleCheck ();
			}
			break;
		}
	}

	void ToggleElement(int num)
	{
		switch (mode) {
		// The default branch covers Mode.Sprite. change_color and change_transform need at least
		// input_max entries, because values index into them.
		default:
			SpriteController sprt = input_objs [num].GetComponent<SpriteController> ();
			sprt.ChangeNum (input_num[num]);
			break;
			
		case Mode.Color:
			SpriteRenderer ren = input_objs [num].GetComponent<SpriteRenderer> ();
			ren.color = change_color [input_num [num]];
			break;
		case Mode.Position:
			input_objs [num].transform.localPosition = change_transform [input_num [num]];
			break;
		case Mode.Rotation:
			input_objs [num].transform.localEulerAngles = change_transform [input_num [num]];
			break;
		}
	}

	public void TenkeyReset(){
		for (int i = 0; i < input_num.Length; i++) {
			input_num [i] = 0;
		}

		for (int i = 0; i < input_objs.Length; i++) {
			switch (mode) {
			case Mode.Sprite:
				input_objs [i].GetComponent<SpriteController> ().ChangeNum (0);
				break;
			case Mode.Color:
				input_objs [i].GetComponent<SpriteRenderer> ().color = change_color [0];
				break;
			case Mode.Position:
				input_objs [i].transform.localPosition = change_transform [0];
				break;
			case Mode.Rotation:
				input_objs [i].transform.localEulerAngles = change_transform [0];
				break;
			}
		}
	}

	public void ToggleCheck()
	{
		string str = string.Empty;

		if (clear_flg) {
			return;
		}

		for (int i = 0; i < input_num.Length; i++) {
			// Values are joined as decimal text with no separator, so {1, 0, 2} becomes "102". A
			// value of 10 or more adds two characters.
			str += input_num [i];
		}

		if (str == answer_text) {
			for (int i = 0; i < input_objs.Length; i++) {
				// Colliders are turned off so a solved puzzle cannot be changed. The latch is set
				// after clear.Invoke, so a listener that calls ToggleCheck again would run the
				// match a second time.
				if (input_objs [i].GetComponent<Collider> () != null) {
					input_objs [i].GetComponent<Collider> ().enabled = false;
				}
			}
			clear.Invoke ();
			clear_flg = true;
		} else {
			faild.Invoke ();
		}
	}

}
