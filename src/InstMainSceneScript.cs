/*
 * Builds the instructions screen from the "Instructions" JSON resource: a background sprite, then
 * two scrollable lists filled from its "instructions" and "cards" arrays. Start sizes both scroll
 * areas. CreateContent walks each array and passes a shared layout cursor (column count, current
 * column, position, card size, scale) to ParseObject by reference, so an "info" entry changes how
 * every later card is laid out. Items stack downward from the placeholder's origin with negative
 * local y.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.View;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;

public class InstMainSceneScript : MonoBehaviour
{
    #region object references
	public GameObject _phInstructions;
	public GameObject _phCards;
	
	public tk2dUIScrollableArea _scrllInstructions;
	public tk2dUIScrollableArea _scrllCards;
	
	public GameObject _prefControl;
	public GameObject _prefItem;
	public GameObject _prefCard;
	
	public Transform _cameraBottom;
	#endregion
	
	#region Init
	private void Start()
	{
        EasyAnalytics.Instance.sendView("/instructionscreen");
		//get the text in the json file.
		TextAsset txt = Resources.Load("Instructions") as TextAsset;
		JSONObject instructions = new JSONObject (txt.text);

		//create the background sprite
		string bgName = instructions.GetField ("background").str;
		GameObject bg = ResourceManager.GetTk2SpriteFromResources(bgName); 
		bg.name = "background";
		bg.transform.parent = transform;
		bg.transform.localPosition = Vector3.zero;
		
		// Sum of the absolute world y of the list placeholder and of the camera-bottom marker;
		// both lists get this same visible length.
		float visibleArea = Mathf.Abs (_phInstructions.transform.position.y) + Mathf.Abs (_cameraBottom.position.y);
		
		// get the instructions and cards lists
		List<JSONObject> nInstructions = instructions.GetField ("instructions").list;
		// Each list is built under its own placeholder, and the height it returns becomes that
		// area's scroll content length.
		_scrllInstructions.ContentLength = CreateContent(nInstructions, _phInstructions.transform);
		_scrllInstructions.VisibleAreaLength = visibleArea;
		
		List<JSONObject> nCards = instructions.GetField ("cards").list;
		_scrllCards.ContentLength = CreateContent(nCards, _phCards.transform);
		_scrllCards.VisibleAreaLength = visibleArea;


        AudioManager.Instance.PlayBackgroundAudioFromResource("Sounds/lps_endloop_long");
        AudioManager.Instance.StopForegroundAudio();
    }
	#endregion
	
	#region create content
	
	//populate th scrollable list with the items by parsing the json object list
	private float CreateContent(List<JSONObject> inst, Transform objPar)
	{
		// The cursor starts as one column with zero card size and scale 1, so cards that come
		// before any "info" entry get zero size.
		Vector2 spacing = InfoSingleton.Instance._spacing;
		int col = 1;
		int curCol = 0;
		Vector2 pos = Vector2.zero;
		Vector2 cardSize = Vector2.zero;
		
		float baseScale = 1.0f; 
		
		foreach (JSONObject nObj in inst)
		{
			ParseObject(nObj, ref col, ref curCol, ref pos, ref cardSize, ref baseScale, objPar);
		}
		
		// Total height is the current row's top plus one spacing plus the current card height;
		// e.g. pos.y 20, spacing.y 1 and cardSize.y 4 give 25.
		return pos.y+spacing.y+cardSize.y;
	}
	
	
	//populate the scrollable list with cards, buttons, labels or empty lines by parsing the json object based on the type.
	private void ParseObject(JSONObject n, 
	                          ref int col, 
	                          ref int curCol, 
	                          ref Vector2 pos, 
	                          ref Vector2 cardSize,
	                          ref float baseScale,
	                          Transform par)
	{
		Vector2 spacing = InfoSingleton.Instance._spacing;
		float wDesired = InfoSingleton.Instance._contentWidth;
		
		// Types other than the four handled here match no branch and are skipped.
		string type = n.GetField ("type").str;
		if (type == "newLine")
		{
			curCol = 0;
			pos.x = 0f;
			// The row advance uses the card height last set by an "info" entry.
			pos.y += cardSize.y + spacing.y;
		}
		else if (type == "button")
		{
			string name = n.GetField ("name").str;
			string lnk = n.GetField ("link").str;
			bool showIcon = n.GetField("icon").b;
			
			// A partly filled card row is closed first, so the button starts on its own line.
			if (curCol != 0)
			{
				curCol = 0;
				pos.x = 0f;
				pos.y += cardSize.y + spacing.y;
			}
			//instantiate the object
			GameObject go = Instantiate(_prefItem) as GameObject;
			float itemHeight = go.GetComponent<InstItem>().Setup(name, lnk, showIcon);
			
			// The local position is the item's centre, so half its height is added below the
			// cursor.
			float currHeight = pos.y + itemHeight / 2f;
			
			go.transform.parent = par;
			go.transform.localPosition = new Vector3(0f, - currHeight, 0f);
			
			curCol = 0;
			pos.x = 0f;
			pos.y += itemHeight + spacing.y;
			go.GetComponent<ObscurableObjects>().UpdateRenderers();
		}		
		else if (type == "info")
		{
			col = (int)n.GetField("col").f;
			Vector2 dim = Vector2.zero;
			dim.x = n.GetField("width").f;
			dim.y = n.GetField("height").f;
			
			baseScale = n.GetField("baseScale").f;
			
			// The open row is closed with the old card height before the new size below replaces
			// it.
			if (curCol != 0)
			{
				curCol = 0;
				pos.x = 0f;
				pos.y += cardSize.y + spacing.y;
			}
			// The columns share the content width minus the gaps between them; e.g. width 10,
			// spacing.x 1 and col 3 give 8/3 ≈ 2.67, and a 2 by 3 image then gives a height of 4.
			cardSize.x = (wDesired - spacing.x*(col - 1f)) / col;
			cardSize.y = cardSize.x / dim.x * dim.y;
		}
		else if (type == "card")
		{
			// Wraps to the next row once the current row already holds col cards.
			if (curCol >= col)
			{
				pos.x = 0f;
				curCol = 0;
				pos.y += cardSize.y + spacing.y;
			}
			string name = n.GetField ("name").str;
			string desc = n.GetField ("desc").str;
			string img = n.GetField ("img").str;
			
			GameObject go = Instantiate (_prefCard) as GameObject;
			go.GetComponent<InstCard> ().Setup (name, desc, img, cardSize, baseScale);
			
			go.transform.parent = par;
			// Centres the row on x = 0: with col 3, curCol 0, 1 and 2 give -1, 0 and 1 steps of
			// card width plus spacing; with col 2 they give -0.5 and 0.5.
			pos.x = (curCol - (col - 1)/2f) * (cardSize.x+spacing.x);
			
			//we add half the height since we are positioning the anchor in the middle of the card
			float currHeight = pos.y + cardSize.y / 2f;
			
			go.transform.localPosition = new Vector3(pos.x, - currHeight, 0f);
			curCol++;
			
			go.GetComponent<ObscurableObjects>().UpdateRenderers();
		}
	}
	#endregion
	
	public void GotoPrevScene()
	{
        // The background loop is stopped before the scene changes.
        AudioManager.Instance.StopBackgroundAudio();
        AppManager.Singleton.LoadPreviousScene();
	}
}
