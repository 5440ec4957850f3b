/*
 * Publishes the last instance to run Awake through a static property; billboards copy its forward
 * direction whenever it exists.
 */
using UnityEngine;

public class BillBoardTransform : MonoBehaviour {

	static BillBoardTransform billboardTransform;
	
	void Awake()
	{
		billboardTransform = this;
	}

	public static BillBoardTransform Instance
	{
		get{ return billboardTransform;}
	}

}
