/*
 * Shows one card enlarged. Its localized description is wrapped to the content width and shrunk as
 * it gets longer, and a back rectangle is sized behind the text. The card's image, when it has
 * one, is scaled into the space between the anchor and the label. Init runs once with the card
 * after instantiation; CloseZoomedCard removes the whole view.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.View;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;



public class InstZoomedCard : MonoBehaviour
{
	#region object references
	public LocalizedLabel _lblDesc;
    public GameObject _backRect;
	
	public Transform _anchorObject;
	
	private InstCard _card;
	#endregion
	
	#region Init
	public void Init(InstCard c)
	{
        // Margin in world units, used both to inset the text and to pad the back rectangle.
        float PIXEL_PER_UNIT = 0.06f;


        _card = c;

        //resize the label

        float cardWidth = InfoSingleton.Instance._contentWidth;

        _lblDesc.Key = c.Desc;

        InfoSingleton.Instance._fntDescText.UpdateLabel(_lblDesc.Label);

        float fontScale = InfoSingleton.Instance._fntDescText._scale;


        float w = cardWidth;
        w -= PIXEL_PER_UNIT * 2f;

        // The wrap width is converted from world units to font texels.
        _lblDesc.Label.wordWrapWidth = (int)(w / _lblDesc.Label.font.texelSize.x);

        Bounds b = new Bounds();
        Bounds b2 = new Bounds();
        b = _lblDesc.Label.GetEstimatedMeshBoundsForString("1");
        b2 = _lblDesc.Label.GetEstimatedMeshBoundsForString(_lblDesc.Text);

        // The line count is estimated as the full text height over the height of the single line
        // "1".
        float lines = b2.size.y / b.size.y;

        // Each line lowers the scale by 0.025, clamped to between 75% and 100% of the font scale;
        // e.g. font scale 1 with 4 lines gives 0.9, while 12 lines give 0.7, which is raised to
        // 0.75.
        float scale = fontScale - lines * 0.025f;

        scale = Mathf.Clamp(scale, fontScale * 0.75f, fontScale);

        _lblDesc.Label.scale = new Vector3(scale, scale, scale);


        // Measured again because the scale just changed.
        b2 = _lblDesc.Label.GetEstimatedMeshBoundsForString(_lblDesc.Text);
        float lblHeight = b2.size.y;

      
        _backRect.transform.localScale = new Vector3(InfoSingleton.Instance._contentWidth, lblHeight + PIXEL_PER_UNIT, 1f);

        _backRect.transform.localPosition += new Vector3(0f, lblHeight / 2f, 0f);
        
        
        if (c.Img != string.Empty)
        {
            GameObject sprite = ResourceManager.GetTk2SpriteFromResources(c.Img);
            sprite.name = "cardImg";
            sprite.transform.parent = _anchorObject;
            Vector2 imgSize = (Vector2)sprite.renderer.bounds.size;

            Vector2 cardDims = Vector2.one;

            cardDims.x = cardWidth;
            // The free height is the gap between anchor and label, less the label height,
            // multiplied by the image's width over height.
            cardDims.y = (Mathf.Abs(_anchorObject.transform.position.y) + Mathf.Abs(_lblDesc.transform.position.y) - lblHeight) * (imgSize.x / imgSize.y);

            float newScale = cardDims.y * c.BaseScale;

            // If that scale would make the image wider than the content width, it is fitted by
            // width instead.
            if (imgSize.x * newScale > cardDims.x - 0.01f)
            {
                newScale = cardDims.x * c.BaseScale;
            }

            sprite.transform.localScale = new Vector3(newScale, newScale, newScale);

            // The image sits halfway down the free space, slightly in front at z -0.1.
            sprite.transform.localPosition = new Vector3(0f, -(Mathf.Abs(_anchorObject.transform.position.y) + Mathf.Abs(_lblDesc.transform.position.y) - lblHeight) / 2f, -0.1f);
        }
		
		gameObject.GetComponent<ObscurableObjects>().UpdateRenderers();
	}
	#endregion
	
	public void CloseZoomedCard()
	{
        AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
        Destroy(gameObject);
    }
}
