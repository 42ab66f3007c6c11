/*
 * Picks clothing colors for a character's top, pants and shoes so that, across many calls, the
 * chosen base colors and saturation/brightness bands follow fixed per-gender, per-garment
 * percentage tables. CalculateClothesColors picks the top first, then narrows the pants candidates
 * by the top's base color and the shoes candidates by both, calling ChooseBaseColor and then
 * ChooseGarmentColor for each garment. Both choosers greedily pick whichever option keeps running
 * counts closest to the expected percentages, then increment that count. These counts are static
 * arrays shared by every caller, so each result depends on all earlier calls. ChooseGarmentColor
 * turns a base color into a concrete HSB value by sampling its ranges and then applying per-color
 * limits.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarmentManager : MonoBehaviour
{
	/// <summary>
	/// Gender and Garment values are cast to int and used as indexes into the outer levels of the
	/// frequency tables, so their order must match the order in which those arrays are built.
	/// </summary>
	public enum Gender
	{
		Female,
		Male
	};
	
	public enum Garment
	{
		Top,
		Pants,
		Shoes
	};
	
	/// <summary>
	/// The order of BaseColor is the index into every per-color table below (H, S and B ranges,
	/// expected and observed frequencies), so adding or reordering a value means updating all
	/// ten-entry arrays together.
	/// </summary>
	public enum BaseColor
	{
		Red,
		Orange,
		Yellow,
		Green,
		Blue,
		Purple,
		Brown,
		Black,
		Grey,
		White	
	};
	
	/// <summary>
	/// Indexed by Garment (Top, Pants, Shoes). The first array holds the hue below which a blue is
	/// pushed toward the top of the blue hue range; the other two cap saturation plus brightness
	/// for green and for blue.
	/// </summary>
	private static readonly float[] lightBlueThreasold = { 0.57f, 0.60f, 0.60f };
	private static readonly float[] maxSBGreen = { 1.3f, 0.8f, 0.6f };
	private static readonly float[] maxSBBlue = { 1.5f, 0.9f, 0.8f };
		
	/// <summary>
	/// Per-BaseColor sampling ranges on a 0–1 scale. Red's hue range of 0.97–1.03 crosses 1 and is
	/// wrapped back in ChooseGarmentColor. Grey and White have hue and saturation fixed at 0, and
	/// Black has saturation fixed at 0, so the neutrals differ only by brightness.
	/// </summary>
	private static readonly float[] baseColorHMins = { 0.97f, 0.03f, 0.11f, 0.17f, 0.51f, 0.66f, 0.02f, 0.00f, 0.00f, 0.00f };
	private static readonly float[] baseColorHMaxs = { 1.03f, 0.11f, 0.17f, 0.51f, 0.66f, 0.97f, 0.11f, 0.11f, 0.00f, 0.00f };
	private static readonly float[] baseColorSMins = { 0.72f, 0.70f, 0.30f, 0.30f, 0.52f, 0.40f, 0.30f, 0.00f, 0.00f, 0.00f };
	private static readonly float[] baseColorSMaxs = { 1.00f, 1.00f, 1.00f, 0.85f, 0.90f, 0.95f, 0.50f, 0.00f, 0.00f, 0.00f };
	private static readonly float[] baseColorBMins = { 0.30f, 0.65f, 0.75f, 0.25f, 0.35f, 0.30f, 0.25f, 0.01f, 0.20f, 0.99f };
	private static readonly float[] baseColorBMaxs = { 0.80f, 0.95f, 1.00f, 0.80f, 0.90f, 0.90f, 0.50f, 0.20f, 0.65f, 1.00f };

	/// <summary>
	/// Expected share of each base color in percent, in BaseColor order. The female top row sums to
	/// 100, with Black largest at 26.27.
	/// </summary>
	private static readonly float[] femaleTopColorExpectedFrequencies = { 7.43f,  1.13f,  4.98f,  5.72f, 14.23f, 12.68f, 10.30f, 26.27f,  8.08f,  9.18f };
	private static readonly float[] femalePantsColorExpectedFrequencies = { 2.18f,  0.25f,  0.73f,  1.66f, 32.80f,  2.68f,  9.10f, 36.80f, 11.52f,  2.28f };
	private static readonly float[] femaleShoesColorExpectedFrequencies = { 8.39f,  0.66f,  2.30f,  1.86f,  7.31f,  3.08f, 22.87f, 44.28f,  7.22f,  2.03f };
	private static readonly float[] maleTopColorExpectedFrequencies = { 13.06f,  2.48f,  2.12f,  6.78f, 25.40f,  5.76f,  6.25f, 14.06f, 14.34f,  9.75f };
	private static readonly float[] malePantsColorExpectedFrequencies = {  4.47f,  0.21f,  1.71f,  8.65f, 35.98f,  4.31f, 14.32f, 17.50f, 11.46f,  1.39f };
	private static readonly float[] maleShoesColorExpectedFrequencies = {  4.01f,  0.08f,  0.19f,  1.56f,  6.08f,  0.65f, 40.40f, 40.86f,  4.57f,  1.60f };
	
	/// <summary>
	/// Nested as [gender][garment][baseColor] so ChooseBaseColor can index it with the enum values
	/// cast to int.
	/// </summary>
	private static readonly float[][] femaleColorExpectedFrequencies = { femaleTopColorExpectedFrequencies, femalePantsColorExpectedFrequencies, femaleShoesColorExpectedFrequencies };
	private static readonly float[][] maleColorExpectedFrequencies = { maleTopColorExpectedFrequencies, malePantsColorExpectedFrequencies, maleShoesColorExpectedFrequencies };
	private static readonly float[][][] colorExpectedFrequencies = { femaleColorExpectedFrequencies, maleColorExpectedFrequencies };

	/// <summary>
	/// Expected percent of garments landing in each of four saturation/brightness bands (see
	/// ChooseGarmentColor). Each row sums to 100, and the rows are per garment only, not per
	/// gender.
	/// </summary>
	private static readonly float[] topSaturationAndBrightnessExpectedFrequencies = { 9.5f, 16.5f, 28.0f, 46 };
	private static readonly float[] pantsSaturationAndBrightnessExpectedFrequencies = { 5.0f, 24.0f, 27.0f, 44.0f };
	private static readonly float[] shoesSaturationAndBrightnessExpectedFrequencies = { 14.0f, 15.6f, 21.9f, 48.5f };
	
	private static readonly float[][] saturationAndBrightnessExpectedFrequencies = { topSaturationAndBrightnessExpectedFrequencies, pantsSaturationAndBrightnessExpectedFrequencies, shoesSaturationAndBrightnessExpectedFrequencies };

	/// <summary>
	/// Running counts of picked base colors, parallel to the expected tables and starting at zero.
	/// They are static and nothing in this class resets them, so they accumulate over every call
	/// for the life of the program.
	/// </summary>
	private static int[] femaleTopColorObservedCount = new int[femaleTopColorExpectedFrequencies.Length];
	private static int[] femalePantsColorObservedCount = new int[femalePantsColorExpectedFrequencies.Length];
	private static int[] femaleShoesColorObservedCount = new int[femaleShoesColorExpectedFrequencies.Length];
	private static int[] maleTopColorObservedCount = new int[maleTopColorExpectedFrequencies.Length];
	private static int[] malePantsColorObservedCount = new int[malePantsColorExpectedFrequencies.Length];
	private static int[] maleShoesColorObservedCount = new int[maleShoesColorExpectedFrequencies.Length];
	
	private static int[][] femaleColorObservedFrequencies = { femaleTopColorObservedCount, femalePantsColorObservedCount, femaleShoesColorObservedCount };
	private static int[][] maleColorObservedFrequencies = { maleTopColorObservedCount, malePantsColorObservedCount, maleShoesColorObservedCount };
	private static int[][][] colorObservedFrequencies = { femaleColorObservedFrequencies, maleColorObservedFrequencies };	
	
	/// <summary>
	/// Running counts for the four saturation/brightness bands, kept per garment and shared by both
	/// genders.
	/// </summary>
	private static int[] topSaturationAndBrightnessObservedFrequencies = new int[topSaturationAndBrightnessExpectedFrequencies.Length];
	private static int[] pantsSaturationAndBrightnessObservedFrequencies = new int[pantsSaturationAndBrightnessExpectedFrequencies.Length];
	private static int[] shoesSaturationAndBrightnessObservedFrequencies = new int[shoesSaturationAndBrightnessExpectedFrequencies.Length];
	
	private static int[][] saturationAndBrightnessObservedFrequencies = { topSaturationAndBrightnessObservedFrequencies, pantsSaturationAndBrightnessObservedFrequencies, shoesSaturationAndBrightnessObservedFrequencies };
	
	/// <summary>
	/// Returns colors in the order top, pants, shoes. The order of picks matters: pants candidates
	/// come from the top's base color and shoes candidates from both, so only the top is chosen
	/// with no restriction.
	/// </summary>
	public static Color[] CalculateClothesColors(Gender gender)
	{	
		BaseColor topBaseColor, pantsBaseColor, shoesBaseColor;
		
		List<BaseColor> allowedColors = new List<BaseColor>((BaseColor[]) System.Enum.GetValues(typeof(BaseColor)));
		
		topBaseColor = ChooseBaseColor(gender, Garment.Top, allowedColors);
		HSBColor topColor = ChooseGarmentColor(gender, Garment.Top, topBaseColor);
		
		List<BaseColor> pantsCompatibleColors = FindPantsCompatibleColors(topBaseColor);

		pantsBaseColor = ChooseBaseColor(gender, Garment.Pants, pantsCompatibleColors);
		HSBColor pantsColor = ChooseGarmentColor(gender, Garment.Pants, pantsBaseColor);

		List<BaseColor> shoesCompatibleColors = FindShoesCompatibleColors(topBaseColor, pantsBaseColor);

		shoesBaseColor = ChooseBaseColor(gender, Garment.Shoes, shoesCompatibleColors);
		HSBColor shoesColor = ChooseGarmentColor(gender, Garment.Shoes, shoesBaseColor);

		return new Color[] { topColor.ToColor(), pantsColor.ToColor(), shoesColor.ToColor() };
	}
	
	/// <summary>
	/// Chooses, among allowedColors, the base color whose selection would leave the observed
	/// distribution closest to the expected one. Each candidate is scored as the sum over all
	/// colors of (observed share − expected share)² / expected share. Example: on the first female
	/// top call all counts are 0 and n is 1, so picking color i scores (1 − e)/e, where e is that
	/// color's expected share. The largest share wins, which is Black at 0.2627 (score ≈ 2.81).
	/// </summary>
	private static BaseColor ChooseBaseColor(Gender gender, Garment garment, List<BaseColor> allowedColors)
	{
		var expectedFrequency = colorExpectedFrequencies[(int) gender][(int) garment];
		var observedFrequency = colorObservedFrequencies[(int) gender][(int) garment];
		
		float bestScore = float.MaxValue;
		int bestColor = -1;
		
		// n starts at 1 so that it equals the total count after the candidate pick is added,
		// matching the hypothetical +1 applied in the inner loop.
		int n = 1;
		
		for (int i = 0; i < observedFrequency.Length; i++)
		{
			n += observedFrequency[i];
		}

		// Only colors in allowedColors are candidates, but each score covers every color, so
		// disallowed colors still count in the distance.
		for (int i = 0; i < expectedFrequency.Length; i++)
		{
			if (allowedColors.Contains((BaseColor) System.Enum.ToObject(typeof(BaseColor), i)))
			{
				float score = 0;
				
				for (int j = 0; j < expectedFrequency.Length; j++)
				{
					var observedFreq = observedFrequency[j];
					
					// Tentatively counts the candidate once, so the score reflects the
					// distribution after this pick.
					if (i == j)
					{
						observedFreq++;
					}
					score += Mathf.Pow((observedFreq / (float) n) - (expectedFrequency[j] / 100f), 2) / (expectedFrequency[j] / 100f);
				}
				
				// Strict less-than keeps the earliest color in BaseColor order when scores tie.
				if (score < bestScore)
				{
					bestScore = score;
					bestColor = i;
				}
			}
		}
		
		// Records the pick, so the next call for the same gender and garment sees it.
		observedFrequency[bestColor]++;
		
		if ((n == 100) || (n == 200))
		{
			var x = "Observed " + gender.ToString() + " " + garment.ToString();
        
        	for (int i = 0; i < observedFrequency.Length; i++)
        	{
				x += " " + observedFrequency[i];
			}
		}		
		
		// GetValues returns the enum values in numeric order, and BaseColor's values run 0–9
		// without gaps, so position bestColor maps back to the same color.
		return (BaseColor) (int) System.Enum.GetValues(typeof(BaseColor)).GetValue(bestColor);
	}

	/// <summary>
	/// Turns a base color into an HSB color, starting with a hue sampled uniformly within the
	/// color's hue range. Neutrals take saturation and brightness straight from their ranges. Other
	/// colors first pick one of four saturation/brightness bands by the same greedy rule as
	/// ChooseBaseColor, using the per-garment band counts, then sample inside that band. Afterwards
	/// green and blue have saturation plus brightness capped per garment, blue is nudged toward
	/// higher hues, and purple is resampled low except for female tops.
	/// </summary>
	public static HSBColor ChooseGarmentColor(Gender gender, Garment garment, BaseColor baseColor)
	{
		HSBColor garmentColor = new HSBColor();

		float hmin = baseColorHMins[(int)baseColor];
		float hmax = baseColorHMaxs[(int)baseColor];

		float hractual = UnityEngine.Random.Range (hmin, hmax);
		// Wraps Red's range past 1: a draw of 1.02 becomes 0.02.
		if (hractual >= 1) {
			hractual--;
		}

		garmentColor.h = hractual;
	
		// Black, Grey and White skip the band selection and leave the band counts untouched.
		if (baseColor == BaseColor.Black || baseColor == BaseColor.Grey || baseColor == BaseColor.White) {
			garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], baseColorSMaxs [(int)baseColor]);
			garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], baseColorBMaxs [(int)baseColor]);
		} else {
			float bestScore = float.MaxValue;
			int bestFrequency = -1;
			
			int n = 1;

			for (int i = 0; i < saturationAndBrightnessObservedFrequencies [(int)garment].Length; i++) {
				n += saturationAndBrightnessObservedFrequencies [(int)garment] [i];
			}

			for (int i = 0; i < saturationAndBrightnessExpectedFrequencies [(int)garment].Length; i++) {
				float score = 0;
				
				for (int j = 0; j < saturationAndBrightnessExpectedFrequencies [(int)garment].Length; j++) {
					var observedFreq = saturationAndBrightnessObservedFrequencies [(int)garment] [j];
					
					if (i == j) {
						observedFreq++;
					}

					score += Mathf.Pow((observedFreq / (float)n) - (saturationAndBrightnessExpectedFrequencies [(int)garment] [j] / 100f), 2) / (saturationAndBrightnessExpectedFrequencies [(int)garment] [j] / 100f);
				}
				
				if (score < bestScore) {
					bestScore = score;
					bestFrequency = i;
				}
			}
			
			saturationAndBrightnessObservedFrequencies [(int)garment] [bestFrequency]++;

			// Quarter points split each range into a lower quarter and an upper three quarters.
			// For Blue, saturation 0.52–0.90 gives 0.615 and brightness 0.35–0.90 gives 0.4875.
			float midSMin = baseColorSMins [(int)baseColor] + (baseColorSMaxs [(int)baseColor] - baseColorSMins [(int)baseColor]) / 4;
			float midBMin = baseColorBMins [(int)baseColor] + (baseColorBMaxs [(int)baseColor] - baseColorBMins [(int)baseColor]) / 4;
			
			// Band 0 is high saturation and high brightness, 1 is high saturation and low
			// brightness, 2 is low saturation and high brightness, and 3 is low in both. For tops,
			// band 3 is expected 46% of the time.
			switch (bestFrequency) {
			case 0:
					garmentColor.s = Random.Range (midSMin, baseColorSMaxs [(int)baseColor]);
					garmentColor.b = Random.Range (midBMin,  baseColorBMaxs [(int)baseColor]);
				break;
			case 1:
					garmentColor.s = Random.Range (midSMin, baseColorSMaxs [(int)baseColor]);
					garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], midBMin);
				break;
			case 2:
					garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], midSMin);
					garmentColor.b = Random.Range (midBMin, baseColorBMaxs [(int)baseColor]);
				break;
			case 3:
					garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], midSMin);
					garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], midBMin);
				break;
			default:
				break;
			}
		}

		// Removes the excess over the cap, taking a random part of it from saturation (limited so
		// saturation stays at or above its minimum) and the rest from brightness. Example: a green
		// top with s 0.8 and b 0.7 has diff 0.2. With Random.value 0.5, qdiff is min(0.1, 0.5) =
		// 0.1, so s becomes 0.7 and b 0.6, summing to the 1.3 cap.
		if (baseColor == BaseColor.Green && garmentColor.s + garmentColor.b > maxSBGreen [(int)garment]) {
			float diff = garmentColor.s + garmentColor.b - maxSBGreen [(int)garment];
			
			float qdiff = Mathf.Min (diff * Random.value, garmentColor.s - baseColorSMins [(int)baseColor]);
			
			garmentColor.s = garmentColor.s - qdiff;
			
			garmentColor.b = garmentColor.b - (diff - qdiff);
		}
		if (baseColor == BaseColor.Blue) {
			// Raises the hue by a random amount that keeps it no higher than Blue's maximum hue of
			// 0.66.
			if (garmentColor.h < lightBlueThreasold [(int)garment]) {
				garmentColor.h = garmentColor.h + Random.Range (0, baseColorHMaxs [(int)baseColor] - garmentColor.h);
			}
			if (garmentColor.s + garmentColor.b > maxSBBlue [(int)garment]) {
				float diff = garmentColor.s + garmentColor.b - maxSBBlue [(int)garment];
				
				float qdiff = Mathf.Min (diff * Random.value, garmentColor.s - baseColorSMins [(int)baseColor]);
				
				garmentColor.s = garmentColor.s - qdiff;
				
				garmentColor.b = garmentColor.b - (diff - qdiff);
			}
		}
		if (baseColor == BaseColor.Purple) {
			// Male purples and female non-top purples are resampled into the lowest quarter of
			// both the saturation and brightness ranges. This overrides the band chosen above,
			// whose count was already incremented.
			if (gender == Gender.Male || garment != Garment.Top) {
				garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], baseColorSMins [(int)baseColor] + (baseColorSMaxs [(int)baseColor] - baseColorSMins [(int)baseColor]) / 4);
				garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], baseColorBMins [(int)baseColor] + (baseColorBMaxs [(int)baseColor] - baseColorBMins [(int)baseColor]) / 4);
			}
		}
			
		return garmentColor;
	}
	
	/// <summary>
	/// Maps the top's base color to the base colors allowed for the pants. Every BaseColor has a
	/// case; some exclude the top's own color, while Orange and Brown allow it.
	/// </summary>
	private static List<BaseColor> FindPantsCompatibleColors(BaseColor topBaseColor)
	{
		List<BaseColor> availableColors = new List<BaseColor>();
		
		switch(topBaseColor)
		{
			case BaseColor.Red:
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Green);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;
				
			case BaseColor.Orange:
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Green);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Purple);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Yellow:
				availableColors.Add(BaseColor.Red);
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Green);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Purple);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Green:
				availableColors.Add(BaseColor.Red);
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Blue:
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Purple:
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Brown:
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Grey);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Black:
				availableColors.Add(BaseColor.Red);
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Green);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Purple);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.Grey:
				availableColors.Add(BaseColor.Red);
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Green);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Purple);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.White);
				break;

			case BaseColor.White:
				availableColors.Add(BaseColor.Red);
				availableColors.Add(BaseColor.Orange);
				availableColors.Add(BaseColor.Yellow);
				availableColors.Add(BaseColor.Green);
				availableColors.Add(BaseColor.Blue);
				availableColors.Add(BaseColor.Purple);
				availableColors.Add(BaseColor.Brown);
				availableColors.Add(BaseColor.Black);
				break;
		}
		
		return availableColors;
	}
	
	/// <summary>
	/// Limits shoes to the top's and pants' base colors plus Black. Brown is added when either
	/// garment is Orange, Red, Yellow or Purple, and Red when either is Orange or Purple. Repeated
	/// entries, such as with Black pants, change nothing, since ChooseBaseColor only checks
	/// Contains.
	/// </summary>
	private static List<BaseColor> FindShoesCompatibleColors(BaseColor topBaseColor, BaseColor pantsBaseColor)
	{
		List<BaseColor> availableColors = new List<BaseColor>();
		
		availableColors.Add(topBaseColor);
		availableColors.Add(pantsBaseColor);
		availableColors.Add(BaseColor.Black);
		
		if (topBaseColor == BaseColor.Orange || topBaseColor == BaseColor.Red || topBaseColor == BaseColor.Yellow || topBaseColor == BaseColor.Purple ||
			pantsBaseColor == BaseColor.Orange || pantsBaseColor == BaseColor.Red || pantsBaseColor == BaseColor.Yellow || pantsBaseColor == BaseColor.Purple)
			availableColors.Add(BaseColor.Brown);

		if (topBaseColor == BaseColor.Orange || topBaseColor == BaseColor.Purple ||
			pantsBaseColor == BaseColor.Orange || pantsBaseColor == BaseColor.Purple)
			availableColors.Add(BaseColor.Red);

		return availableColors;
	}
	
	/// <summary>
	/// Alternative color sampler that does not consult the frequency tables or band counts. Tops
	/// get only a hue unless a later branch sets saturation and brightness. Pants and shoes sample
	/// the full ranges, with Red, Orange and Yellow limited to two thirds of each maximum. Green
	/// and blue are then capped, and purple is resampled with gender-dependent limits.
	/// </summary>
	private static HSBColor ChooseGarmentColor(Gender gender, Garment garment, BaseColor baseColor, HSBColor topColor)
	{
		HSBColor garmentColor = new HSBColor();

		float hmin = baseColorHMins[(int)baseColor];
		float hmax = baseColorHMaxs [(int)baseColor];

		float hractual = UnityEngine.Random.Range (hmin, hmax);
		if (hractual >= 1) {
			hractual--;
		}

		garmentColor.h = hractual;

		if (garment != Garment.Top) {
			garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], baseColorSMaxs [(int)baseColor]);
			garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], baseColorBMaxs [(int)baseColor]);
		}

		if (garment == Garment.Pants || garment == Garment.Shoes) {
			if (baseColor == BaseColor.Red || baseColor == BaseColor.Orange || baseColor == BaseColor.Yellow) {
				//saturation
				garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], 2 * (baseColorSMaxs [(int)baseColor]) / 3);
				garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], 2f* (baseColorBMaxs [(int)baseColor]) / 3);
			}
		}

		// Splits the excess between saturation and brightness by one random fraction, so their sum
		// ends exactly at the cap.
		if (baseColor == BaseColor.Green && garmentColor.s + garmentColor.b > maxSBGreen [(int)garment]) {
			float diff = garmentColor.s + garmentColor.b - maxSBGreen [(int)garment];

			float qdiff = UnityEngine.Random.value;

			garmentColor.s = garmentColor.s - diff * qdiff;

			garmentColor.b = garmentColor.b - diff * (1 - qdiff);
		}

		// Here the hue nudge happens only when the cap is exceeded, and it moves the hue into the
		// upper half of the gap to Blue's maximum. Saturation loses a third of the excess;
		// brightness then loses two thirds of the excess recomputed with the already reduced
		// saturation.
		if (baseColor == BaseColor.Blue && garmentColor.s + garmentColor.b > maxSBBlue [(int)garment]) {
			if (garmentColor.h < lightBlueThreasold [(int)garment]) {
				garmentColor.h = garmentColor.h + Random.Range ((baseColorHMaxs [(int)baseColor] - garmentColor.h) / 2, baseColorHMaxs [(int)baseColor] - garmentColor.h);
			}
			garmentColor.s = garmentColor.s - (garmentColor.s + garmentColor.b - maxSBBlue [(int)garment]) / 3;
			
			garmentColor.b = garmentColor.b - 2 * (garmentColor.s + garmentColor.b - maxSBBlue [(int)garment]) / 3;
		}

		// These purple limits scale the range maximum rather than the span. Male tops go up to
		// half of each maximum and other male garments to a third. Female garments go up to two
		// thirds of the saturation maximum and half of the brightness maximum.
		if (baseColor == BaseColor.Purple) {
			if (gender == Gender.Male) {
				if (garment == Garment.Top) {
					garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], (baseColorSMaxs [(int)baseColor]) / 2);
					garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], (baseColorBMaxs [(int)baseColor]) / 2);
				} else {
					garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], (baseColorSMaxs [(int)baseColor]) / 3);
					garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], (baseColorBMaxs [(int)baseColor]) / 3);
				}
			} else {
				garmentColor.s = Random.Range (baseColorSMins [(int)baseColor], 2f*(baseColorSMaxs [(int)baseColor]) / 3);
				garmentColor.b = Random.Range (baseColorBMins [(int)baseColor], (baseColorBMaxs [(int)baseColor]) / 2);
			}
		}

		return garmentColor;
	}
}
