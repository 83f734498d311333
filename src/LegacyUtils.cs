/*
 * Converts screen-ratio rectangles into pixel rectangles for immediate-mode GUI and GUITexture
 * insets, sizes fonts from the screen height, and supplies fixed button layouts. In the plain
 * conversion, x and width are multiplied by Screen.width, and y and height by Screen.height.
 */
using UnityEngine;

/// <summary>
/// 古いUtils。
/// </summary>
public static class LegacyUtils
{
	/// <summary>
	/// % and * bind equally and run left to right: 1000 gives 445 × 11 + 55 = 4950; non-negative
	/// scores yield 55 to 6149.
	/// </summary>
	public static int ScoreCheckDigit(int score)
	{
		return score % 555 * 11 + 55;
	}

	//------------------------------------------------
	public static Rect GetExitButtonRect()
	{
		float IconWidth2 = 0.06f;
		// The height ratio is multiplied by the aspect so that both pixel sizes match: on
		// 1920×1080 a 0.06 width gives a 115.2-pixel square.
		float IconHeight2 = IconWidth2 * Screen.width / Screen.height;

		return PositionRatio2Pixel(1-IconWidth2, 0,
										IconWidth2, IconHeight2);
	}

	//------------------------------------------------
	public static Rect GetChatButtonRect()
	{
		float IconWidth2 = 0.06f;
		float IconHeight2 = IconWidth2 * Screen.width / Screen.height;

		// Centred horizontally on the top edge.
		return PositionRatio2Pixel( 0.5f-IconWidth2/2, 0,
										IconWidth2, IconHeight2);
	}

	//------------------------------------------------
	public static Rect GetRushButtonRect()
	{
		float IconWidth2 = 0.1f;
		float IconHeight2 = IconWidth2 * Screen.width / Screen.height;

		return PositionRatio2Pixel(0.01f, 0.7f, IconWidth2, IconHeight2);
	}

	//------------------------------------------------
	public static Rect GetHoldonButtonRect()
	{
		float IconWidth2 = 0.08f;
		float IconHeight2 = IconWidth2 * Screen.width / Screen.height;

		return PositionRatio2Pixel(0.01f, 0.5f, IconWidth2, IconHeight2);
	}

	//------------------------------------------------
	public static Rect GetNaviButtonRect()
	{
		float IconWidth2 = 0.06f;
		float IconHeight2 = IconWidth2 * Screen.width / Screen.height;
		return PositionRatio2Pixel(0.99f-IconWidth2, 0.18f, IconWidth2, IconHeight2);
	}

	//------------------------------------------------
	public static Rect PositionRatio2Pixel_Keep(float x, float y, float width, float height)
	{
		// Height is multiplied by the aspect before the Screen.height scaling, so its pixel size
		// equals height × Screen.width and the box keeps its proportions on any screen; x and y
		// still scale per axis.
		float width2 = width;
		float height2 = height * Screen.width / Screen.height;

		Rect r2 = new Rect(x, y, width2, height2);
		r2.x = r2.x * Screen.width;
		r2.width = r2.width * Screen.width;
		r2.y = r2.y * Screen.height;
		r2.height = r2.height * Screen.height;

		return r2;
	}


	//------------------------------------------------
	public static Rect PositionRatio2Pixel_Keep(Rect r)
	{
		float width2 = r.width;
		float height2 = r.height * Screen.width / Screen.height;

		Rect r2 = new Rect(r.x, r.y, width2, height2);
		r2.x = r2.x * Screen.width;
		r2.width = r2.width * Screen.width;
		r2.y = r2.y * Screen.height;
		r2.height = r2.height * Screen.height;

		return r2;
	}

	//------------------------------------------------
	public static Rect PositionRatio2Pixel(float x, float y, float width, float height)
	{
		Rect r = new Rect(x, y, width, height);
		r.x = r.x * Screen.width;
		r.width = r.width * Screen.width;
		r.y = r.y * Screen.height;
		r.height = r.height * Screen.height;

		return r;
	}

	//------------------------------------------------
	public static Rect PositionRatio2Pixel(Rect rect)
	{
		Rect r = rect;
		r.x = r.x * Screen.width;
		r.width = r.width * Screen.width;
		r.y = r.y * Screen.height;
		r.height = r.height * Screen.height;

		return r;
	}

	//------------------------------------------------
	public static Vector2 VectorRatio2Pixel(float x, float y)
	{
		Vector2 r = new Vector2(x, y);
		r.x = r.x * Screen.width;
		r.y = r.y * Screen.height;

		return r;
	}

	//------------------------------------------------
	public static int GetFontSize(float sizeRatio)
	{
		// Pixel size is the screen height times the ratio, rounded: 1080 × 0.03 = 32.4 gives 32.
		return Mathf.RoundToInt(Screen.height * sizeRatio);
	}

	//------------------------------------------------
	public static void SetGUIFontSize(ref GUISkin guis,
						float SizeBox,
						float SizeButton,
						float SizeLabel,
						float SizeTextField)
	{
		// The skin's styles are changed in place, so everything drawn with this skin afterwards
		// uses these sizes.
		guis.box.fontSize = GetFontSize(SizeBox);

		guis.button.fontSize = GetFontSize(SizeButton);

		guis.label.fontSize = GetFontSize(SizeLabel);

		guis.textField.fontSize = GetFontSize(SizeTextField);
	}
}
