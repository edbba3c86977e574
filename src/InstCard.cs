using UnityEngine;
using Jalvanor.Thylacine.Commons.View;
using Jalvanor.Thylacine.Commons.Managers;

/// <summary>
/// A help card: shows its name and picture at the size given; a tap opens the zoomed card.
/// </summary>
public class InstCard : MonoBehaviour {
	public tk2dSprite _back;
	public LocalizedLabel _label;
	public InstZoomedCard _prefZoomedCard;
	
	public string Desc { get; private set; }
	public string Img { get; private set; }
	public float BaseScale { get; private set; }
	
	public void Setup(string n, string desc, string img, Vector2 size, float baseScale) {
		gameObject.name = n;
		_label.Key = n;
		InfoSingleton.Instance._fntItemText.UpdateLabel(_label.Label);
		Desc = desc;
		Img = img;
		BaseScale = baseScale;
		
		_back.color = InfoSingleton.Instance._colItem;
		_back.transform.localScale = new Vector3(size.x, size.y, 1f);
		((BoxCollider)collider).size = new Vector3(size.x, size.y, 0.1f);
		
		if (img != string.Empty) {
			GameObject sprite = ResourceManager.GetTk2SpriteFromResources(img);
			sprite.name = "cardImg";
			sprite.transform.parent = transform;
			Vector2 imgSize = (Vector2)sprite.renderer.bounds.size;
			// As on the zoomed card: the height sets the scale unless the picture is then wider
			// than the card.
			float newScale = size.y * baseScale;
			if (imgSize.x * newScale > size.x - 0.01f) {
				newScale = size.x * baseScale;
			}
			sprite.transform.localScale = new Vector3(newScale, newScale, newScale);
			sprite.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		}
	}
	
	public void OpenZoomedCard() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
		InstZoomedCard zoomed = (InstZoomedCard)Instantiate(_prefZoomedCard);
		zoomed.Init(this);
	}
}
