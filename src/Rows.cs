/*
 * Builds a vertical stack of Row copies under this object. It keeps rows[0] and adds totalRow - 1
 * copies of defaultRow below it. rows needs at least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody2D))]
public class Rows : MonoBehaviour {
	public Row defaultRow;
	public TileName tileName;
	public int totalRow;
	public int totalColumn;
	
	public float margin;
	
	[HideInInspector]
	public Rigidbody2D body;
	
	public List<Row> rows;
	
	private const float rowMargin = 0.1f;
	
	public void CreateRows() {

		RemoveRows();
		body = GetComponent<Rigidbody2D>();
		SpriteRenderer spriteRenderer = defaultRow.cells[0].transform.GetChild(1).transform.GetChild(0).GetComponent<SpriteRenderer>();
		
		for (int i = 1; i < totalRow; i++) {
			Row row = Instantiate(defaultRow);
			row.transform.SetParent(transform);
			// For example, a sprite height of 1 and a margin of 0.2 put the rows at y, y - 1.2 and
			// y - 2.4.
			row.transform.position = new Vector3 (rows[i - 1].transform.position.x, rows[i - 1].transform.position.y - spriteRenderer.bounds.size.y - margin, 0);
			rows.Add(row);
		}
	}
	
	public void RemoveRows() {
		for (int i = 1; i < rows.Count; i++) {
			if(rows[i] != null) {
					DestroyImmediate(rows[i].gameObject);
			}
		}
		
		rows.RemoveRange(1, rows.Count-1);
	}
}
