/*
 * Runs the falling grid of cells as a singleton whose static methods act on its one instance.
 * SelectRandomRows picks a Rows layout by difficulty, shows only that layout at y = 10 under
 * gravity, and gives the right cell's info to random cells. FixedUpdate then snaps the layout at y
 * = 0 and raises OnReadyRow. SuccessEffect and FailEffect animate the background and cell mask,
 * run a callback, and share isRunning so one effect plays at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RowManager : Singleton<RowManager> {
	
	public Rows currentRows;

	public float speed;

	public List<Rows> rows;

	[HideInInspector]
	public bool move = true;

	public const float cellMargin = -0.12f;

	/// <summary>
	/// Cleared and refilled by each ShuffleGraphics call with the cells that got the right info.
	/// </summary>
	public List<Cell> rightCells = new List<Cell> ();

	private float animSpeed = 0.1f;

	private float scaleMultiplier = 1.1f;

	private float tempSpeed;

	private WaitForSeconds wait_0_35 = new WaitForSeconds(0.35f);

	public SpriteRenderer cellMask;

	public Camera mainCam;

	public Color defaultColor;

	public Color successColor;

	public Color failColor;

	public Color failColor2;
	
	private bool changeColorFlag;

	private bool isRunning;

	public static event Action OnReadyRow = delegate { };
	
	public static List<Cell> GetRightCells() {
		return Singleton<RowManager>.self.rightCells;
	}

	/// <summary>
	/// Falls back to the first layout when no Rows matches the difficulty's tile name. The speed
	/// field becomes the falling layout's gravity scale.
	/// </summary>
	public static void SelectRandomRows(Cell rightCell, int currentScore, int bestScore) {
		int rightOptions;
		TileName tileName;
		Difficulties.GetDifficulty(bestScore, currentScore, out tileName, out rightOptions);
		Singleton<RowManager>.self.currentRows = Singleton<RowManager>.self.GetRows(tileName);
		if(Singleton<RowManager>.self.currentRows == null) {
			Singleton<RowManager>.self.currentRows = Singleton<RowManager>.self.rows[0];
		}
			//Celllerin renkleri yarat
		Singleton<RowManager>.self.SetActiveRowsOnly(Singleton<RowManager>.self.currentRows, Singleton<RowManager>.self.speed);
		Singleton<RowManager>.self.ShuffleGraphics (Singleton<RowManager>.self.currentRows, rightOptions, rightCell);
	}
	
	void FixedUpdate () {
		MoveRows();
	}
	
	/// <summary>
	/// Does nothing when there is no instance. Otherwise it stops movement, parks every layout
	/// inactive at y = 10 with gravity off, restores the default colour and stops fail flashing.
	/// </summary>
	public static void Reset() {
		if(Singleton<RowManager>.self != null) {
			Singleton<RowManager>.self.move = false;
			for (int i = 0; i < Singleton<RowManager>.self.rows.Count; i++) {
				Singleton<RowManager>.self.rows[i].body.isKinematic = true;
				Singleton<RowManager>.self.rows[i].body.gravityScale = 0;
				Singleton<RowManager>.self.rows[i].transform.position = new Vector3 (0, 10,0);
				Singleton<RowManager>.self.rows[i].gameObject.SetActive (false);
			}
			Singleton<RowManager>.self.SetBgColor(Singleton<RowManager>.self.defaultColor);
			Singleton<RowManager>.self.changeColorFlag = false;
			CancelInvoke();
		}
	}

	/// <summary>
	/// Hides the inherited parameterless CancelInvoke, so CancelInvoke() calls inside this class
	/// stop only the ChangeBgColor repeat.
	/// </summary>
	public static void CancelInvoke() {
		Singleton<RowManager>.self.CancelInvoke("ChangeBgColor");
	}

	public static void SetMove(bool value) {
		Singleton<RowManager>.self.move = value;
		Singleton<RowManager>.self.currentRows.body.isKinematic = !Singleton<RowManager>.self.move;
		if(value) {
			Singleton<RowManager>.self.tempSpeed = Singleton<RowManager>.self.speed;
		}else {
			Singleton<RowManager>.self.tempSpeed = 0;
		}
	}
	
	
	public void MoveRows() {
		if(move) {
			// A physics step can carry the body past 0, so the layout is snapped to the origin and
			// stopped. Because move turns false, OnReadyRow fires once per drop.
			if(currentRows.transform.position.y <= 0) {
				currentRows.body.isKinematic = true;
				currentRows.transform.position = Vector3.zero;
				move = false;
				currentRows.body.gravityScale = 0;
				currentRows.body.velocity = Vector2.zero;
				OnReadyRow();
			} 
		}
	}
	
	/// <summary>
	/// Cells are numbered row by row. For example, 3 rows of 4 give indexes 0 to 11, and drawing 5
	/// marks row 1, cell 1 as right.
	/// </summary>
	public void ShuffleGraphics(Rows _rows, int rightOptions, Cell rightCell) {
		//Renkleride atama yapiyor
		int totalIndexes = _rows.totalRow * _rows.totalColumn;
		List<int> rightIndexes = GetRightGraphicIndexes(totalIndexes, rightOptions);

		rightCells.Clear ();
		int index = 0;
		for (int i = 0; i < _rows.totalRow; i++) {
			for (int j = 0; j < _rows.rows[i].cells.Count; j++) {
				if(rightIndexes.Contains(index)) {
					_rows.rows[i].cells[j].SetInfo(rightCell.cellInfo, CellInfoManager.Instance.GetRandomCellSprite());
					rightCells.Add(_rows.rows[i].cells[j]);
				}else {
					//Celllere random sayi atamasi
					_rows.rows[i].cells[j].SetInfo(CellInfoManager.Instance.GetRandomCellInfo(rightCell.cellInfo), CellInfoManager.Instance.GetRandomCellSprite());
				}
				index++;
			}
		}
	}
	
	/// <summary>
	/// Returns the first cell in row order with the same cellNo, or null.
	/// </summary>
	public static Cell IsCellInSets(Cell cell) {
		for (int i = 0; i < Singleton<RowManager>.self.currentRows.totalRow; i++) {
			for (int j = 0; j < Singleton<RowManager>.self.currentRows.rows[i].cells.Count; j++) {
				if(cell.cellInfo.cellNo == Singleton<RowManager>.self.currentRows.rows[i].cells[j].cellInfo.cellNo) {
					return Singleton<RowManager>.self.currentRows.rows[i].cells[j];
				}
			}
		}
		return null;
	}
	
	//Totalindexde hangi renkler duzgunse onlari alip geriye gonderiyor
	List<int> GetRightGraphicIndexes (int totalIndexes, int rightOptions) {
		List<int> indexes = new List<int>();
		List<int> rightIndexes = new List<int>();
		for (int i = 0; i < totalIndexes; i++) {
			indexes.Add(i);
		}
		
		for (int i = 0; i < rightOptions; i++) {
			int randomIndex = UnityEngine.Random.Range(0, indexes.Count);
			rightIndexes.Add(indexes[randomIndex]);
			indexes.RemoveAt(randomIndex);
		}
		return rightIndexes;
	}
	
	/// <summary>
	/// Only the matching layout is shown with the given gravity scale and left non-kinematic, so it
	/// falls from y = 10. Setting move to true arms MoveRows.
	/// </summary>
	public void SetActiveRowsOnly(Rows _rows, float gravityScale) {
		for (int i = 0; i < rows.Count; i++) {
			if(rows[i].Equals(_rows)) {
				rows[i].body.isKinematic = true;
				rows[i].body.gravityScale = gravityScale;
				rows[i].transform.position = new Vector3 (0, 10,0);
				rows[i].gameObject.SetActive (true);
				rows[i].body.isKinematic = false;  //Cell harekete basladi. null olsa bile
			}else {
				rows[i].body.isKinematic = false;
				rows[i].body.gravityScale = 0;
				rows[i].transform.position = new Vector3 (0, 10,0);
				rows[i].gameObject.SetActive (false);
			}
		}
		move = true;
	
	}
	
	public Rows GetRows (TileName tileName) {
		for (int i = 0; i < rows.Count; i++) {
			if(rows[i].tileName == tileName) {
				return rows[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Ignored while any effect runs. The background flashes every 0.1 s until FailAnim stops it
	/// after the first tilt.
	/// </summary>
	public static void FailEffect(List<Cell> cells, Action callback) {
		if(!Singleton<RowManager>.self.isRunning) {
		Singleton<RowManager>.self.StartCoroutine(Singleton<RowManager>.self.FailAnim(Singleton<RowManager>.self.failColor, cells, callback));
		Singleton<RowManager>.self.InvokeRepeating("ChangeBgColor", 0, 0.1f);
		}
	}	
	
	public static void SuccessEffect(Action callback) {
		if(!Singleton<RowManager>.self.isRunning) {
		Singleton<RowManager>.self.StartCoroutine(Singleton<RowManager>.self.SuccessAnim(Singleton<RowManager>.self.successColor, callback));
		}
	}
	
	/// <summary>
	/// Fades to the success colour and back, 0.2 s each way. isRunning is still set while the
	/// callback runs, so an effect requested from inside the callback is skipped.
	/// </summary>
	IEnumerator SuccessAnim(Color color, Action callback) {
		isRunning = true;
	
		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / (animSpeed * 2)) {
			SetBgColor(Color.Lerp (defaultColor, color, lerp));
			yield return null;
		}
		
		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / (animSpeed * 2)) {
			SetBgColor(Color.Lerp (color, defaultColor, lerp));
			yield return null;
		}
	
		SetBgColor(defaultColor);
	
		if(callback != null) {
			callback();
		}
		
		isRunning = false;
	}
	
	void ChangeBgColor() {
		Color color;
		if(!changeColorFlag) {
			color = failColor;
		}else {
			color = failColor2;
		}
		
		SetBgColor(color);
		
		changeColorFlag = !changeColorFlag;
	}
	
	/// <summary>
	/// Each leg takes about 0.083 s (0.1 / 1.2). The cells grow to 1.1 times the first cell's scale
	/// and pause 0.35 s. They tilt to -10 degrees, swing between -10 and 10 three times, and settle
	/// back to 0. After another pause they shrink. cells must not be empty.
	/// </summary>
	IEnumerator FailAnim(Color color, List<Cell> cells, Action callback) {
		float angle = 10;
		float speed = animSpeed / 1.2f;
		isRunning = true;
		
		Vector3 initScale = cells[0].transform.localScale;
		int totalCells = cells.Count;
		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			for (int i = 0; i < totalCells; i++) {
			cells[i].transform.localScale = Vector3.Lerp(initScale, initScale*scaleMultiplier, lerp);
			}
			yield return null;
		}
		

		yield return wait_0_35;
		
		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			for (int i = 0; i < totalCells; i++) {
			cells[i].transform.localRotation = Quaternion.Euler(new Vector3(0,0,Mathf.Lerp(0, -angle,lerp)));
			}
			
			yield return null;
		}
		
		// From here the background keeps the last flash colour until SetBgColor runs again, for
		// example in Reset.
		CancelInvoke();
		
		for (int j = 0; j < 3; j++) {
			for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
				for (int i = 0; i < totalCells; i++) {
					cells[i].transform.localRotation = Quaternion.Euler(new Vector3(0,0,Mathf.Lerp(-angle, angle,lerp)));
				}
				
				yield return null;
			}
			
			for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
				for (int i = 0; i < totalCells; i++) {
					cells[i].transform.localRotation = Quaternion.Euler(new Vector3(0,0,Mathf.Lerp(angle, -angle,lerp)));
				}
				
				yield return null;
			}
		}
		
		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			for (int i = 0; i < totalCells; i++) {
			cells[i].transform.localRotation = Quaternion.Euler(new Vector3(0,0,Mathf.Lerp(-angle, 0,lerp)));
			}
			
			yield return null;
		}
		
		for (int i = 0; i < totalCells; i++) {
			cells[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		yield return wait_0_35;
		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			for (int i = 0; i < totalCells; i++) {
			cells[i].transform.localScale = Vector3.Lerp(initScale * scaleMultiplier, initScale, lerp);
			}
			yield return null;
		}
		
		
		
		if(callback != null) {
			callback();
		}
		
		isRunning = false;
	}

	/// <summary>
	/// Looks up Camera.main only when no camera is assigned, and tints the cell mask with the same
	/// colour.
	/// </summary>
	void SetBgColor(Color color) {
		if(mainCam == null) {
			mainCam = Camera.main;
		}
		mainCam.backgroundColor = color;
		cellMask.color = color;
	}
}
