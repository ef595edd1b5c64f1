using UnityEngine;

/// <summary>
/// Follows a pointer that was pressed on it while the pointer is held, by the pointer's movement in
/// the world as the main camera sees it; pause_flg stops that.
/// </summary>
public class DragMoveObject : MonoBehaviour {

	public bool pause_flg { get; set; }

	private bool drag_flg;
	private Vector3 last_pos;

	void Update() {
		Vector3 pos = Camera.main.ScreenToWorldPoint( Input.mousePosition );

		if( Input.GetMouseButtonDown( 0 ) ) {
			RaycastHit hit;
			drag_flg = Physics.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Mathf.Infinity ) && hit.transform == transform;
		} else if( !Input.GetMouseButton( 0 ) ) {
			drag_flg = false;
		} else if( drag_flg && !pause_flg ) {
			transform.localPosition += pos - last_pos;
		}
		last_pos = pos;
	}
}
