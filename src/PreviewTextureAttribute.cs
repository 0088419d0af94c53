/*
 * Per-field preview state: download, cached texture, last rect and cache lifetime. The int
 * constructor multiplies its argument by 10,000,000, so 60 gives 600,000,000.
 */
using UnityEngine;
public class PreviewTextureAttribute : PropertyAttribute
{
    public WWW www;
    public Texture2D cached;
    public Rect lastPosition = new Rect(0, 0, 0, 0);

    // キャッシュ保持期間 (ticks)
    public long expire = 6000L * 1000 * 1000;

    public PreviewTextureAttribute()
    {
    }
    public PreviewTextureAttribute(int expire)
    {
        this.expire = (long)expire * 1000 * 10000;
    }
}
