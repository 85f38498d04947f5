/*
 * Handles a primary mouse click on the game board while UiManager allows clicks. It casts a short
 * 2D ray from the clicked world point to find a Cell. In play mode, the matching unused cell
 * continues the round and any other cell ends the game. In the tutorial, only the matching cell
 * counts.
 */
using UnityEngine;
using UnityApp.Foundation;

public class Gameplay : MonoBehaviour
{	
    public static HudUi hud;
	
	void Update () 
    {
		if(UiManager.eligibleForClick)
        {
			if(Input.GetMouseButtonDown(0))
			{
				Vector3 mp = Input.mousePosition;
				Vector3 pos = Camera.main.ScreenToWorldPoint(mp);
				Vector2 screenPos= new Vector2(pos.x, pos.y);
				// The direction is normalized by the raycast, so only its leftward sign matters;
				// the ray starts at the click point and reports the first collider it meets.
				RaycastHit2D hit = Physics2D.Raycast(screenPos, new Vector2(-0.1f, 0));
                if(hit.collider != null)
				{					
					Cell cell = hit.collider.gameObject.GetComponent<Cell>();
					if(GameManager.isPlay)
					{
						// God mode keeps input open and, further down, skips ending the game on a
						// wrong cell.
						if (!hud.godMode.isOn)
						{
							UiManager.eligibleForClick = false;
						}

                        hud.progressBar.PauseProgress();
						// A cell counts only if it has not been used and equals the cell FixedRow
						// currently targets.
						if(!cell.used && cell.Equals( FixedRow.currentSelectedCell ))
						{
							cell.MarkAsRight(CellInfoManager.Instance, null);
                            GameManager.RePlay(true);
						}
						else if (!hud.godMode.isOn)
						{
							GameManager.End(true);
						}						
					}
					else if( GameManager.isTutorial && cell.Equals( FixedRow.currentSelectedCell ) )
                    {
						UiManager.eligibleForClick = false;
                        cell.MarkAsRight(CellInfoManager.Instance, null);
                        GameManager.RePlayForTutorial(true);
                    }
				}
			}
		}
	}
}
