/*
 * Builds tk2d sprite GameObjects directly from textures in Resources, sized with an explicit
 * orthographic size and target height that Initialize sets once. Any load before Initialize
 * throws. With retina on, it first tries the path with "@2x" appended. When that texture exists,
 * the ortho size passed to the sprite collection size is halved; otherwise the normal texture and
 * the given size are used.
 */
using UnityEngine;
using System.IO;

/**
 * Helper class to load data from the resources bundle. 
 * Handles retina resolution when requested.
 * Currently mainly loads images.
 */
 
namespace Jalvanor.Thylacine.Commons.Managers
{
	public class ResourceManager 
	{
		/// <summary>
		/// Zero means not initialized, and the loader refuses to run in that state.
		/// </summary>
		public static float ORTHO_SIZE = 0;
		public static float TARGET_HEIGHT;
		public static bool USE_RETINA;
		
		public static void Initialize( float orthoSize, float targetHeight ){
			ORTHO_SIZE = orthoSize;
			TARGET_HEIGHT = targetHeight;
		}
		
		public static GameObject GetTk2SpriteFromResources( string path ){
			return GetTk2SpriteFromResources(path, tk2dBaseSprite.Anchor.MiddleCenter );
		}
		
		public static GameObject GetTk2SpriteFromResources( string path, tk2dBaseSprite.Anchor anchor ){
			tk2dSpriteCollectionSize s = tk2dSpriteCollectionSize.Explicit( ORTHO_SIZE, TARGET_HEIGHT );
			return GetTk2SpriteFromResources(path, anchor, s, USE_RETINA);
		}
		
		public static GameObject GetTk2SpriteFromResources( string path, tk2dBaseSprite.Anchor anchor, tk2dSpriteCollectionSize size ){
			return GetTk2SpriteFromResources(path, anchor, size, USE_RETINA);
		}
		
		public static GameObject GetTk2SpriteFromResources( string path, tk2dBaseSprite.Anchor anchor, tk2dSpriteCollectionSize size, bool useRetina ){
			
			if(ORTHO_SIZE == 0 || TARGET_HEIGHT == 0){
				throw new System.Exception("Initialize ResourceManager before usage.");
			}
			
			string extension = Path.GetExtension(path);
			// Resources.Load takes paths without an extension, so "ui/button.png" becomes
			// "ui/button".
			if (extension != null && extension.Length > 0)
			{
			    path = path.Substring(0, path.Length - extension.Length);
			}
			
			Texture2D _texture = null;

			if( useRetina ){
				_texture = (Texture2D)Resources.Load( path+"@2x" );
				if(_texture == null){
					_texture = (Texture2D)Resources.Load( path );
				}
				else{
					// Only the @2x texture gets the halved ortho size, and it replaces any size
					// the caller passed.
					size = tk2dSpriteCollectionSize.Explicit( ORTHO_SIZE/2, TARGET_HEIGHT );
				}
			}
			else{
				_texture = (Texture2D)Resources.Load( path );
			}

			if(_texture == null)
			{
				throw new System.Exception("ResourceManager::GetTk2dSpriteFromResources - can't find resource for path "+path);
			}

			Rect rect = new Rect( 0, 0, _texture.width, _texture.height );
			// The offset places the sprite's pivot at the requested anchor, which is MiddleCenter
			// for the shortest overload.
			Vector2 anchorOffset = tk2dSpriteGeomGen.GetAnchorOffset( anchor, _texture.width, _texture.height );
			return tk2dBaseSprite.CreateFromTexture<tk2dSprite>( _texture, size, rect, anchorOffset);
		}
	}
}
