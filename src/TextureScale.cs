using UnityEngine;

/// <summary>
/// Resizes textures on the CPU.
/// </summary>
public static class TextureScale
{
	/// <summary>
	/// Resizes the texture in place to width x height, each new pixel a bilinear blend of the four
	/// source pixels around its centre. The texture must be readable.
	/// </summary>
	public static void Bilinear(Texture2D texture, int width, int height)
	{
		Color[] source = texture.GetPixels();
		int sourceWidth = texture.width;
		int sourceHeight = texture.height;
		Color[] result = new Color[width * height];

		float ratioX = (float)sourceWidth / width;
		float ratioY = (float)sourceHeight / height;

		for (int y = 0; y < height; ++y)
		{
			// Centre of the new pixel in source pixel coordinates, measured between pixel centres.
			float sourceY = Mathf.Clamp((y + 0.5f) * ratioY - 0.5f, 0f, sourceHeight - 1);
			int y0 = (int)sourceY;
			int y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
			float fracY = sourceY - y0;

			for (int x = 0; x < width; ++x)
			{
				float sourceX = Mathf.Clamp((x + 0.5f) * ratioX - 0.5f, 0f, sourceWidth - 1);
				int x0 = (int)sourceX;
				int x1 = Mathf.Min(x0 + 1, sourceWidth - 1);
				float fracX = sourceX - x0;

				Color bottom = Color.LerpUnclamped(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], fracX);
				Color top = Color.LerpUnclamped(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], fracX);
				result[y * width + x] = Color.LerpUnclamped(bottom, top, fracY);
			}
		}

		texture.Resize(width, height);
		texture.SetPixels(result);
		texture.Apply();
	}
}
