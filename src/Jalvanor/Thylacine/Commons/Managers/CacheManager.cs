/*
 * Two enums name the kinds of content that can be cached. Because SharedCachingType starts with
 * DEFAULT, each of its shared names sits one above its CachingType value.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers
{
    public enum CachingType
    {
        ASSETBUNDLE,
        TEXTASSET,
        TEXTURE,
        VIDEO,
        AUDIO,
    }

    public enum SharedCachingType
    {
        DEFAULT,
        ASSETBUNDLE,
        TEXTASSET,
        TEXTURE,
        VIDEO,
        AUDIO
    }
}
