/*
 * Serializable container that groups inventory items under one category name and a consumable
 * flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


// inventory item categories
[System.Serializable]
public class InventoryItemGroup {
	public InventoryItemGroupName name;
	public bool consumable;
	/// <summary>
	/// Starts as an empty list, so it is never null after construction.
	/// </summary>
	public List<InventoryItem> items = new List<InventoryItem>();
}
