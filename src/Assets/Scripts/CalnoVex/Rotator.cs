/*
 * Spins this object every frame about upVec, scaled by deltaTime so rotationSpeed is degrees per
 * second.
 */
using UnityEngine;


namespace CalnoVex
{
/*
  xyz軸で回転（物理依存なし）
*/

public class Rotator : MonoBehaviour {


	public float rotationSpeed = 55.0f;  
	public Vector3 upVec = Vector3.up;              // 上方向
	void Update () {
		//アイテムを回転させる
 		transform.Rotate(upVec * Time.deltaTime*rotationSpeed);
	}
}
}
