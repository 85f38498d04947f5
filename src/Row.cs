/*
 * A component holding a list of cells, set in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class Row : MonoBehaviour
{
	public List<Cell> cells;
}
