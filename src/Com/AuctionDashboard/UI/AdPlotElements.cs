/*
 * Holds the drawing resources an AuctionDashboard chart needs: a color palette with derived
 * brushes and pens, fonts, DPI-scaled sizes, glyph and column widths, and number formatters for
 * compact labels. Initialize caches the chart's own colors, loads the palette from serialized
 * properties or defaults, builds every brush and pen, measures fonts and sizes, and then
 * subscribes to chart and Av events. Later font, color, auto-scale and size events rebuild the
 * affected objects and announce the change. The nested ColorPalette stores base colors and derives
 * variants through HSL or HSB transforms, and persists itself as XML both in indicator properties
 * and as named presets. Dispose restores the cached chart colors and releases fonts and palette
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Com.CalriNo.Util;
using NinjaTrader.Data;

namespace Com.AuctionDashboard.UI
{
    internal class AdPlotElements : IDisposable, ManagedLogger.Source
    {
        #region Fields: Public

        // Glyph widths.
        internal float CapitalDeltaWidth;
        /// <summary>
        /// Filled by initializeSizes from PlainFont measurements of the matching glyph string
        /// below, so these stay zero until the UI is alive and change on every font or size
        /// rebuild.
        /// </summary>
        internal float   EmDashWidth;
        internal float   DoubleBangWidth;
        internal float   TradeMarkWidth;
        internal float   LeftArrowWidth;
        internal float   UpArrowWidth;
        internal float   RightArrowWidth;
        internal float   DownArrowWidth;
        internal float   UpDownArrowWidth;
        internal float   WhiteSquareWidth;
        internal float   RightWhiteTriangleWidth;
        internal float   HouseWidth;
        internal float   BlackUpTriangleWidth;
        internal float   BlackRightPointerWidth;
        internal float   BlackDownTriangleWidth;
        internal float   BlackLeftPointerWidth;
        internal float   BlackCircleWidth;
        internal float   LozengeWidth;
        internal float   InverseWhiteCircleWidth;
        internal float   SuperScript2Width;
        internal float   FractionOneQuarterWidth;
        internal float   FractionOneHalfWidth;
        internal float   FractionThreeQuartersWidth;
        internal float   FractionTwoThirdsWidth;
        internal float   MultiplicationSignWidth;
        internal float   BlackSquareWidth;
        internal float   BangWidth;
        internal float   CapitalTauWidth;
        internal float   CapitalLamdaWidth;
        internal float   CapitalBetaWidth;
        internal float   SpaceWidth;

        // Text glyphs.
        internal string CapitalDelta = "\u0394";
        /// <summary>
        /// Each glyph string is measured in initializeSizes to fill its matching width field;
        /// changing a glyph here changes its width only when initializeSizes runs again.
        /// </summary>
        internal string EmDash = "\u2014";
        internal string DoubleBang = "\u203C";
        internal string TradeMark = "\u2122";
        internal string LeftArrow = "\u2190";
        internal string UpArrow = "\u2191";
        internal string RightArrow = "\u2192";
        internal string DownArrow = "\u2193";
        internal string UpDownArrow = "\u2195";
        internal string WhiteSquare = "\u25A1";
        internal string RightWhiteTriangle = "\u25B7";
        internal string House = "\u2302";
        internal string BlackUpTriangle = "\u25B2";
        internal string BlackRightPointer = "\u25BA";
        internal string BlackDownTriangle = "\u25BC";
        internal string BlackLeftPointer = "\u25C4";
        internal string BlackCircle = "\u25CF";
        internal string Lozenge = "\u25CA";
        internal string InverseWhiteCircle = "\u25D9";
        internal string SuperScript2 = "\u00B2";
        internal string FractionOneQuarter = "\u00BC";
        internal string FractionOneHalf = "\u00BD";
        internal string FractionThreeQuarters = "\u00BE";
        internal string FractionTwoThirds = "\u2154";
        internal string MultiplicationSign = "\u00D7";
        internal string BlackSquare = "\u25A0";
        internal string Bang = "!";
        internal string CapitalTau = "\u03A4";
        internal string CapitalLamda = "\u039B";
        internal string CapitalBeta = "\u0392";
        internal string Infinity = "\u221E";
        /// <summary>
        /// The infinity strings are returned by the Format methods in place of a number when the
        /// input is infinite; within this class PlusMinusInfinity is returned only by the four ±
        /// formatters.
        /// </summary>
        internal string NegativeInfinity = "-\u221E";
        internal string PlusInfinity = "+\u221E";
        internal string PlusMinusInfinity = "\u00B1\u221E";
        internal string ThinSpace = "\u2009";

        // Control sizes.
        internal SizeF ChartButtonHorizontalSize;
        /// <summary>
        /// Each button size is a 96-DPI design size multiplied by xScale and yScale in
        /// initializeSizes; at 144 DPI the horizontal button is 24 by 18.
        /// </summary>
        internal SizeF ChartButtonVerticalSize;
        internal SizeF ChartButtonDoubleTallVerticalSize;
        internal SizeF ChartButtonSquareSize;
        internal SizeF ChartButtonDoubleTallSquareSize;
        internal SizeF ChartButtonTripleTallSquareSize;

        // Misc sizes.
        internal float BarOutlineSpacing;
        /// <summary>
        /// Most of these come from initializeSizes, either as DPI-scaled constants or as sample
        /// strings measured in UnderlineFont plus fixed padding; MicroBarOutlineSpacing is a fixed
        /// 2 whatever the DPI.
        /// </summary>
        internal float MinTextBarOutlineSpacing;
        internal float MicroBarOutlineSpacing;
        internal float SessionProfileOutlineSpacing;
        internal float LimitedBuySellTextWidth;
        internal float MinBuySellTextWidth;
        internal float LimitedTextWidth;
        internal float   MinTextWidth;
        internal float MicroWidth;
        internal float MinTextHeight;
        /// <summary>
        /// Set by setPreferredLineSpacing as PlainFont.Height times the chart's
        /// PreferredLineSpacing setting, so it also changes on auto-scale events without a font
        /// rebuild.
        /// </summary>
        internal float PreferredLineSpacing;
        internal float MinPocHeight;
        internal SizeF MaxBarTrapMarkerSize;
        internal SizeF MaxBarMvpMarkerSize;
        internal float BarsHeatWidth;
        internal float DeltaRectHeight;
        internal float ThinDeltaRectHeight;
        internal float AvLastTickWidth;
        internal float LiiSentimentHeight;
        internal float LiiSentimentWidth;
        internal float LiiPriceWidth;
        internal float LiiAlertWidth;
        internal float IaLiftLowerColumnWidth;
        internal float IaDeltaColumnWidth;
        internal float IaInsideVolumeWidth;
        internal float IaTradeVolumeWidth;
        internal float IaEventColumnWidth;
        internal float IaCumVolumeWidth;
        internal float AdAlertsWidth;

        // Fonts.
        internal Font PlainFont;
        /// <summary>
        /// Every variant is built from PlainFont by adding style flags, and the Larger group from a
        /// font 1.125 times PlainFont's size; all twelve fonts are created in initializeFonts and
        /// released in Dispose.
        /// </summary>
        internal Font UnderlineFont;
        internal Font StrikeoutFont;
        internal Font StrikeoutUnderlineFont;
        internal Font BoldFont;
        internal Font BoldUnderlineFont;
        internal Font BoldStrikeoutFont;
        internal Font BoldStrikeoutUnderlineFont;
        internal Font LargerFont;
        internal Font LargerUnderlineFont;
        internal Font LargerBoldFont;
        internal Font LargerBoldUnderlineFont;
        /// <summary>
        /// Pixel metrics derived in initializeFonts from PlainFont's family design units;
        /// FontBaseLineFromCenterY is the offset from the vertical center of a PlainFont line down
        /// to its baseline.
        /// </summary>
        internal float HalfFontHeight;
        internal float FontAscent;
        internal float FontDescent;
        internal float FontEmHeightMinusDescent;
        internal float FontBaseLineFromCenterY;
        internal float DigitWidth;  // Offsetting to get all digits aligned vertically.
        
        // Control colors.
        internal SolidBrush BackColorBrush { get; private set; }
        /// <summary>
        /// These brushes and pens are recreated by initializeColorPaletteObjects and disposed by
        /// disposeColorPaletteObjects on each palette change. A reference held across
        /// SetColorPalette or a ColorsChanged rebuild points at a disposed object, so read the
        /// property when drawing.
        /// </summary>
        internal SolidBrush BackColorOverBrush { get; private set; }
        internal SolidBrush BackColorOverLightBrush { get; private set; }
        internal SolidBrush BrightTextBrush { get; private set; }
        internal SolidBrush MediumTextBrush { get; private set; }
        internal SolidBrush NegativeTextBrush { get; private set; }
        internal SolidBrush NegativeTextDimBrush { get; private set; }
        internal SolidBrush DeltaImbalanceTextBrush { get; private set; }
        internal SolidBrush DeltaImbalanceMediumTextBrush { get; private set; }
        internal Pen ControlPen { get; private set; }
        internal Pen ControlBrightPen { get; private set; }
        internal Pen ControlDimPen { get; private set; }
        internal SolidBrush ControlBgBrush { get; private set; }
        internal SolidBrush ControlBgDimBrush { get; private set; }
        internal SolidBrush ButtonHighlightBrush { get; private set; }
        internal SolidBrush ButtonHighlightDimBrush { get; private set; }
        internal SolidBrush InfoHighlightBrush { get; private set; }
        internal SolidBrush InfoHighlightDimBrush { get; private set; }

        // Candle colors.
        internal Pen CandleOutlinePen { get; private set; }
        internal Pen CandleOutlineAlphaPen { get; private set; }
        internal SolidBrush VaBrush { get; private set; }
        internal SolidBrush PocBrush { get; private set; }
        internal SolidBrush PocAlphaLightBrush { get; private set; }
        internal SolidBrush PocAlphaXLightBrush { get; private set; }
        internal SolidBrush PocAlphaXxLightBrush { get; private set; }
        internal SolidBrush PocAlphaXxxLightBrush { get; private set; }       
        internal Pen PocPen { get; private set; }
        internal Pen PocAlphaPen { get; private set; }
        /// <summary>
        /// MvpBrush has no palette entry of its own; it is built from the Poc color.
        /// </summary>
        internal SolidBrush MvpBrush { get; private set; }
        internal SolidBrush VwapBrush { get; private set; }
        internal Pen VwapPen { get; private set; }

        // Session profile colors.
        internal SolidBrush ProfileBrush { get; private set; }
        internal SolidBrush ProfileBrightBrush { get; private set; }
        internal SolidBrush ProfileAlphaBrush { get; private set; }
        internal SolidBrush ProfileBrightAlphaBrush { get; private set; }
        internal SolidBrush ProfilePocAlphaBrush { get; private set; }
        /// <summary>
        /// The three hint brushes take the matching profile color and replace its alpha with the
        /// scaled HintAlpha.XxLow level.
        /// </summary>
        internal SolidBrush ProfileHintAlphaBrush { get; private set; }
        internal SolidBrush ProfileBrightHintAlphaBrush { get; private set; }
        internal SolidBrush ProfilePocHintAlphaBrush { get; private set; }
        internal Pen ProfilePen { get; private set; }
        internal Pen ProfileBrightPen { get; private set; }
        internal Pen ProfileAlphaPen { get; private set; }
        internal Pen ProfileBrightAlphaPen { get; private set; }
        internal Pen ProfilePocAlphaPen { get; private set; }

        // Alert color
        internal SolidBrush AlertBrush { get; private set; }
        
        // Other colors.
        internal Pen NegativeDeltaPen { get; private set; }
        internal Pen NegativeDeltaDimPen { get; private set; }
        internal SolidBrush PriceZoneDefaultBrush { get; private set; }
        internal SolidBrush TransitionZoneBrush { get; private set; }
        internal Pen TransitionZonePen { get; private set; }

        /// <summary>
        /// 2750 milliseconds expressed in DateTime ticks: 2750 × 10,000 = 27,500,000.
        /// </summary>
        internal long UserItemLingerTicks
        {
            get { return 2750 * TimeSpan.TicksPerMillisecond; }
        }

        #endregion

        #region Role: Color palette manager

        // Still experimenting with color-transformation algorithm.
        internal static double[] RGBtoHSL (Color rgb)
        {
            // Converts to hue in degrees and saturation and lightness in 0..1 from the min and max
            // channels. With (255,125,62): max 1.0 is red, min 0.243, G ≥ B, so hue = 60 × (0.490
            // − 0.243) / 0.757 ≈ 19.58. Lightness is (1 + 0.243) / 2 ≈ 0.62, and because it is
            // above 0.5, saturation = 0.757 / (2 − 1.243) = 1.0.
            double hue = 0.0, saturation = 0.0, lightness = 0.0;
            double var_R = (rgb.R / 255.0);
            double var_G = (rgb.G / 255.0);
            double var_B = (rgb.B / 255.0);
            double var_Min = Math.Min (var_R, Math.Min (var_G, var_B));  //Min. value of RGB
            double var_Max = Math.Max (var_R, Math.Max (var_G, var_B));  //Max. value of RGB

            // Equal max and min means a gray; hue stays 0, and this branch keeps the formulas
            // below from dividing by max − min = 0.
            if (var_Max == var_Min)
                hue = 0.0;
            else if (var_Max == var_R && var_G >= var_B)
                hue = 60.0 * (var_G - var_B) / (var_Max - var_Min);
            else if (var_Max == var_R && var_G < var_B)
                hue = 60.0 * (var_G - var_B) / (var_Max - var_Min) + 360.0;
            else if (var_Max == var_G)
                hue = 60.0 * (var_B - var_R) / (var_Max - var_Min) + 120.0;
            else if (var_Max == var_B)
                hue = 60.0 * (var_R - var_G) / (var_Max - var_Min) + 240.0;

            double L = (var_Max + var_Min) / 2.0;   // Luminance.
            lightness = L;

            // Black has lightness 0, so saturation is set to 0 rather than dividing by max + min =
            // 0.
            if (L == 0.0)
            {
                saturation = 0.0;
            }
            else
            {
                if (var_Max == var_Min)
                {
                    saturation = 0.0;
                }
                else if (0.0 < L && L <= 0.5)
                {
                    // The lower half divides by max + min; the upper half divides by 2 − (max +
                    // min) instead, which keeps saturation within 0..1 near white.
                    saturation = (var_Max - var_Min) / (var_Max + var_Min);
                }
                else if (L > 0.5)
                {
                    saturation = (var_Max - var_Min) / (2.0 - (var_Max + var_Min));
                }
            }

            // Each component is rounded to at most two decimals by formatting and reparsing, then
            // clamped, so 19.5836 becomes 19.58 and small overshoots land back in range.
            return new double[] {   // [0-360, 0.0-1.0, 0.0-1.0]
                Math.Max (0.0, Math.Min (360.0, double.Parse (String.Format ("{0:0.##}", hue)))),
                Math.Max (0.0, Math.Min (  1.0, double.Parse (String.Format ("{0:0.##}", saturation)))),
                Math.Max (0.0, Math.Min (  1.0, double.Parse (String.Format ("{0:0.##}", lightness))))
            };
        }

        /// <summary>
        /// Inputs are clamped first, so out-of-range results from the Transform methods, such as
        /// lightness 1.3, act as 1.0 instead of giving invalid channels.
        /// </summary>
        internal static Color HSLtoRGB (double h, double s, double l, int a)
        {
            h = Math.Max (0.0, Math.Min (360.0, h));
            s = Math.Max (0.0, Math.Min (  1.0, s));
            l = Math.Max (0.0, Math.Min (  1.0, l));
            a = Math.Max (0, Math.Min (255, a));

            // Zero saturation is a gray: each channel is lightness × 255, rounded to two decimals
            // and then to an integer by Convert.ToInt32, which rounds halves to even. For l = 0.5,
            // 127.5 becomes 128.
            if (s == 0.0)
                return Color.FromArgb (a, Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", l * 255.0))))),
                                          Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", l * 255.0))))),
                                          Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", l * 255.0))))));

            // var_2 and var_1 are the upper and lower channel levels; for h = 120, s = 1, l = 0.5,
            // var_2 = (0.5 + 1) − 0.5 = 1.0 and var_1 = 2 × 0.5 − 1.0 = 0.
            double var_2 = (l < 0.5 ? l * (1 + s) : (l + s) - (s * l));
            double var_1 = 2.0 * l - var_2;

            double hue = h / 360.0;

            // Red, green and blue sample the hue a third of a turn ahead, at, and a third behind;
            // in the example the positions are 2/3, 1/3 and 0.
            double[] rgb = new double [] { hue + (1.0 / 3.0), hue, hue - (1.0 / 3.0) };

            for (int i=0; i<3; ++i)
            {
                // Positions are wrapped into 0..1, then a piecewise ramp picks the level: rising
                // below 1/6, var_2 up to 1/2, falling up to 2/3, and var_1 after that. In the
                // example red at 2/3 gets var_1 = 0, green at 1/3 gets var_2 = 1, and blue at 0
                // gets 0 + 1 × 6 × 0 = 0, so the result is pure green (0, 255, 0).
                if (rgb[i] < 0.0)
                    rgb[i] += 1.0;
                if (rgb[i] > 1.0)
                    rgb[i] -= 1.0;
                if ((rgb[i] * 6) < 1.0)
                    rgb[i] = var_1 + (var_2 - var_1) * 6.0 * rgb[i];
                else if ((rgb[i] * 2) < 1.0)
                    rgb[i] = var_2;
                else if ((rgb[i] * 3) < 2.0)
                    rgb[i] = var_1 + (var_2 - var_1) * ((2.0 / 3.0) - rgb[i]) * 6.0;
                else
                    rgb[i] = var_1;
            }

            // Same two-decimal rounding, half-to-even conversion and clamp as the gray case, so
            // each channel ends in 0..255.
            return Color.FromArgb (a, Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", rgb [0] * 255.0))))),
                                      Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", rgb [1] * 255.0))))),
                                      Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", rgb [2] * 255.0))))));
        }

        // Still experimenting with color-transformation algorithm.
        internal static double[] RGBtoHSB (Color rgb)
        {
            // Hue uses the same sector formulas as RGBtoHSL; saturation is 1 − min/max and
            // brightness is the max channel. For (0,197,0) max is green at 0.773 and min is 0, so
            // hue = 60 × 0 / 0.773 + 120 = 120, saturation 1 and brightness about 0.77.
            double R = rgb.R / 255.0;
            double G = rgb.G / 255.0;
            double B = rgb.B / 255.0;

            double Cmax = Math.Max (R, Math.Max (G, B));
            double Cmin = Math.Min (R, Math.Min (G, B));
            double del = Cmax - Cmin;

            double H = 0;
            
            if (Cmax == R && G >= B)
                H = 60.0 * (G - B) / del;
            else if (Cmax == R && G < B)
                H = 60.0 * (G - B) / del + 360.0;
            else if (Cmax == G)
                H = 60.0 * (B - R) / del + 120.0;
            else if (Cmax == B)
                H = 60.0 * (R - G) / del + 240.0;

            // Black has max 0, so saturation is set to 0 instead of dividing by zero.
            double S = Cmax == 0.0 ? 0.0 : 1.0 - (Cmin / Cmax);

            double B_ = Cmax;

            // Unlike RGBtoHSL, the results are only clamped and not rounded to two decimals.
            return new double[] {   // [0-360, 0.0-1.0, 0.0-1.0]
                Math.Max (0.0, Math.Min (360.0, H)),
                Math.Max (0.0, Math.Min (  1.0, S)),
                Math.Max (0.0, Math.Min (  1.0, B_))
            };
        }

        internal static Color HSBtoRGB (double h, double s, double b, int a)
        {
            // Clamping here keeps brightness above 1, such as a scaled 1.6 factor, from producing
            // channels past 255.
            h = Math.Max (0.0, Math.Min (360.0, h));
            s = Math.Max (0.0, Math.Min (  1.0, s));
            b = Math.Max (0.0, Math.Min (  1.0, b));
            a = Math.Max (0, Math.Min (255, a));

            double R = 0.0, G = 0.0, B = 0.0;

            // Zero saturation sets every channel to the brightness, giving a gray.
            if (s == 0)
            {
                R = G = B = b;
            }
            else
            {
                // The color wheel consists of 6 sectors.
                // Figure out which sector we're in.
                double sectorPos = h / 60.0;
                int sectorNumber = (int) (Math.Floor (sectorPos));
                double fractionalSector = sectorPos - sectorNumber;

                // p, q and t are the low, falling and rising channel levels inside the sector. For
                // h = 120, s = 1, b = 0.5 the sector is 2 and the fraction is 0, so p = 0, q =
                // 0.5, t = 0. Case 2 gives R = 0, G = 0.5, B = 0, which becomes (0, 128, 0) after
                // 127.5 rounds to even.
                double p = b * (1 - s);
                double q = b * (1 - (s * fractionalSector));
                double t = b * (1 - (s * (1 - fractionalSector)));

                // Assign the value to channels according to sector number.
                switch (sectorNumber)
                {
                case 0:
                    R = b;
                    G = t;
                    B = p;
                    break;
                case 1:
                    R = q;
                    G = b;
                    B = p;
                    break;
                case 2:
                    R = p;
                    G = b;
                    B = t;
                    break;
                case 3:
                    R = p;
                    G = q;
                    B = b;
                    break;
                case 4:
                    R = t;
                    G = p;
                    B = b;
                    break;
                case 5:
                    R = b;
                    G = p;
                    B = q;
                    break;
                }
            }

            return Color.FromArgb (a, Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", R * 255.0))))),
                                      Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", G * 255.0))))),
                                      Math.Max (0, Math.Min (255, Convert.ToInt32 (double.Parse (String.Format ("{0:0.00}", B * 255.0))))));
        }

        /// <summary>
        /// Scales the third component, lightness in mode 0 or brightness otherwise, by transformB
        /// and converts back with the original alpha. A component of 0 with a factor above 1
        /// becomes factor − 1, because multiplying zero would leave black unchanged; black with
        /// 1.29 gets 0.29. For gray (86,86,86) in mode 0, lightness rounds to 0.34, and 0.34 × 1.29
        /// = 0.4386, × 255 ≈ 111.84, giving (112,112,112).
        /// </summary>
        internal static Color TransformBrighness (Color color, int colorTransformMode, double transformB)
        {
            // Any mode other than 0 selects HSB.
            double[] hsv = colorTransformMode == 0 ? RGBtoHSL (color) : RGBtoHSB (color);

            if (hsv [2] == 0.0 && transformB > 1.0)
                hsv [2] = transformB - 1.0;
            else
                hsv [2] *= transformB;

            return colorTransformMode == 0
                             ? HSLtoRGB (hsv [0], hsv [1], hsv [2], color.A)
                             : HSBtoRGB (hsv [0], hsv [1], hsv [2], color.A);
        }

        /// <summary>
        /// Applies the same zero rule to saturation and then to brightness. GetBuyHint in mode 0
        /// with (0,197,0) starts from HSL (120, 1, 0.39). Saturation × 0.27 = 0.27 and lightness ×
        /// 1.31 ≈ 0.5109. HSLtoRGB then gets var_2 ≈ 0.643 and var_1 ≈ 0.379, which gives (97, 164,
        /// 97).
        /// </summary>
        internal static Color TransformSaturationAndBrighness (Color color, int colorTransformMode, double transformS, double transformB)
        {
            double[] hsv = colorTransformMode == 0 ? RGBtoHSL (color) : RGBtoHSB (color);

            if (hsv [1] == 0.0 && transformS > 1.0)
                hsv [1] = transformS - 1.0;
            else
                hsv [1] *= transformS;

            if (hsv [2] == 0.0 && transformB > 1.0)
                hsv [2] = transformB - 1.0;
            else
                hsv [2] *= transformB;
 
            return colorTransformMode == 0
                             ? HSLtoRGB (hsv [0], hsv [1], hsv [2], color.A)
                             : HSBtoRGB (hsv [0], hsv [1], hsv [2], color.A);
        }

        /// <summary>
        /// Levels out of 255. ColorPalette.Brightness divides by 255 and multiplies by
        /// BrightnessScale, so Medium (142) is about 0.557 at scale 1; fillBrushes and fillPens
        /// treat Bright as the untransformed color.
        /// </summary>
        internal enum Brightness
        {
            Bright          = 255,
            MediumBright    = 210,              
            Brightish       = 176,
            Medium          = 142,
            MediumDim2      = 120,
            Dim             = 98,
            XDim            = 50
        };

        /// <summary>
        /// Alpha channel values. ColorPalette.Alpha multiplies them by AlphaScale and clamps them
        /// to 0..255, but fillBrushes and fillPens put the raw values into the buy, sell and
        /// neutral tables.
        /// </summary>
        internal enum Alpha
        {
            Opaque          = 255,
            MediumHigh      = 230,
            Medium          = 175,              // This is the standard existing value everywhere for buy/sell-related faded candle and profile coloring.
            MediumLow       = 142,
            Low             = 109,
            XLow            = 45                // This is the standard existing value everywhere for candle-outline faded coloring.
        };

        /// <summary>
        /// Lower alpha levels for hint fills; fillHintBrushes uses them raw, while
        /// ColorPalette.HintAlpha scales them by AlphaScale.
        /// </summary>
        internal enum HintAlpha
        {
            High            = 96,
            Med             = 80,
            Low             = 64,
            XLow            = 48,
            XxLow           = 32,
            XxxLow          = 16
        }

        /// <summary>
        /// Base colors plus three scaling settings. The Get methods derive variants from the base
        /// colors using scaled alpha levels or HSL/HSB factors, and the owning AdPlotElements turns
        /// those colors into brushes and pens. A palette is serialized as a property-value list,
        /// both in the indicator's saved properties and as a named preset.
        /// </summary>
        internal class ColorPalette
        {
            /// <summary>
            /// Name of the persisted dictionary that maps preset names to serialized palettes.
            /// </summary>
            private static string ColorPalette_Preset_FileName = "ColorPalettes";

            /// <summary>
            /// Base colors; the public setters below keep whatever alpha the constructor gave each
            /// of them.
            /// </summary>
            private Color backColor;
            private Color brightText;
            private Color mediumText;
            private Color negativeText;
            private Color deltaImbalanceText;
            private Color deltaImbalanceMediumText;
            private Color control;
            private Color buttonHighlight;
            private Color infoHighlight;
            private Color candleOutline;
            private Color valueArea;
            private Color poc;
            private Color vwap;
            private Color profile;
            private Color profilePocAlpha;
            private Color buyColor;
            private Color sellColor;
            private Color neutralColor;
            private Color alert;
            private Color negativeDelta;
            private Color priceZoneDefault;
            private Color transitionZone;

            /// <summary>
            /// Returns null when the XML yields no value array. Otherwise it starts from the
            /// constructor defaults and applies each stored value, so properties absent from the
            /// stored list keep their defaults.
            /// </summary>
            internal static ColorPalette DeserializeColorPalette (string serializedColorPalette)
            {
                AdPropertyView.PropertyValue[] values = AdPlatformHub.XmlDeSerializeObject<AdPropertyView.PropertyValue[]> (serializedColorPalette);

                if (values == null)
                    return null;

                ColorPalette colorPalette = new ColorPalette();

                foreach (AdPropertyView.PropertyValue value in values)
                    value.InvokePropertySetter (colorPalette);

                return colorPalette;
            }

            /// <summary>
            /// Captures the current property values through GetPropertySet and writes them as XML;
            /// DeserializeColorPalette reads this same string back.
            /// </summary>
            internal static string SerializeColorPalette (ColorPalette colorPalette)
            {
                return AdPlatformHub.XmlSerializeObject<AdPropertyView.PropertyValue[]> (colorPalette.GetPropertySet().Settings);
            }

            /// <summary>
            /// errorCode comes from the persisted-dictionary read. A nonzero code or a null
            /// dictionary returns an empty list, and entries that fail to deserialize are skipped,
            /// so the list can be shorter than the stored count.
            /// </summary>
            internal static List<ColorPalette> GetSavedPresets (out int errorCode)
            {
                SerializableDictionary<string, string> presets = AdPlatformHub.GetPersistedDictionary (ColorPalette_Preset_FileName, out errorCode);

                if (presets != null && errorCode == 0)
                {
                    List<ColorPalette> colorPalettes = new List<ColorPalette> (presets.Count);

                    foreach (string serializedColorPalette in presets.Values)
                    {
                        ColorPalette colorPalette = DeserializeColorPalette (serializedColorPalette);

                        if (colorPalette != null)
                            colorPalettes.Add (colorPalette);
                    }

                    return colorPalettes;
                }

                return new List<ColorPalette> (0);
            }

            /// <summary>
            /// Stores the palette's XML under its PresetName in the preset dictionary; true means
            /// the persist call reported code 0.
            /// </summary>
            internal static bool SavePreset (ColorPalette colorPalette)
            {
                if (string.IsNullOrEmpty (colorPalette.PresetName))
                    throw new ArgumentException ("AdPlotElements.ColorPalette.SavePreset: got null or empty PresetName.");

                string serializedColorPalette = SerializeColorPalette (colorPalette);
                int errorCode;

                AdPlatformHub.PersistDictionaryValue (ColorPalette_Preset_FileName, colorPalette.PresetName, serializedColorPalette, out errorCode);

                return errorCode == 0;
            }

            /// <summary>
            /// Persists a null value under the given name; true means the persist call reported
            /// code 0.
            /// </summary>
            internal static bool DeletePreset (string presetName)
            {
                if (string.IsNullOrEmpty (presetName))
                    throw new ArgumentException ("AdPlotElements.ColorPalette.DeletePreset: got null or empty presetName.");

                int errorCode;

                AdPlatformHub.PersistDictionaryValue (ColorPalette_Preset_FileName, presetName, null, out errorCode);

                return errorCode == 0;
            }

            /// <summary>
            /// Rereads the persisted dictionary on each call. A read error or a null dictionary
            /// reports false, the same as a missing name, so check errorCode to tell them apart.
            /// </summary>
            internal static bool FindPresetName (string presetName, out int errorCode)
            {
                if (string.IsNullOrEmpty (presetName))
                    throw new ArgumentException ("AdPlotElements.ColorPalette.FindPresetName: got null or empty presetName.");

                SerializableDictionary<string, string> presets = AdPlatformHub.GetPersistedDictionary (ColorPalette_Preset_FileName, out errorCode);

                return presets != null && errorCode == 0 && presets.ContainsKey (presetName);
            }

            /// <summary>
            /// ColorTransformMode 0 selects HSL, and a BrightnessScale and AlphaScale of 1 leave
            /// levels unchanged. The scales are assigned before any color because Alpha() and
            /// HintAlpha() read AlphaScale; at 1, Alpha.Medium gives 175.
            /// </summary>
            internal ColorPalette()
            {
                ColorTransformMode       = 0;
                BrightnessScale          = 1.0;
                AlphaScale               = 1.0;

                // Colors that use Alpha() or HintAlpha() store the already-scaled value, so
                // changing AlphaScale later does not touch these stored alphas.
                backColor                = Color.Black;
                brightText               = Color.White;
                mediumText               = Color.FromArgb (159, 164, 202);
                negativeText             = Color.FromArgb (136, 169, 255);
                deltaImbalanceText       = Color.FromArgb (255, 255, 3);
                deltaImbalanceMediumText = Color.FromArgb (255, 165, 17);
                control                  = Color.FromArgb (86, 86, 86);
                buttonHighlight          = Color.FromArgb (19, 113, 19);
                infoHighlight            = Color.FromArgb (Alpha (AdPlotElements.Alpha.Low), 225, 228, 0);
                candleOutline            = Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), 191, 191, 191);
                valueArea                = Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), Color.FromArgb (50, 56, 61));
                poc                      = Color.FromArgb (255, 125, 62);
                vwap                     = Color.FromArgb (248, 248, 248);
                profile                  = Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), 29, 84, 114);
                profilePocAlpha          = Color.FromArgb (Alpha (AdPlotElements.Alpha.MediumLow), 224, 134, 95);
                buyColor                 = Color.FromArgb (0, 197, 0);
                sellColor                = Color.FromArgb (255, 14, 14);
                neutralColor             = Color.FromArgb (171, 171, 171);
                alert                    = Color.FromArgb (Alpha (AdPlotElements.Alpha.MediumLow), Color.Red);
                negativeDelta            = Color.FromArgb (55, 101, 221);
                priceZoneDefault         = Color.FromArgb (Alpha (AdPlotElements.Alpha.Low), 92, 84, 203);
                transitionZone           = Color.FromArgb (HintAlpha (AdPlotElements.HintAlpha.XxLow), 111, 111, 111);
            }

            /// <summary>
            /// Assigns the fields directly and bypasses the alpha-keeping setters, so the copy has
            /// exactly the same alphas. Color is a value type, so the copy shares no color state
            /// with the source.
            /// </summary>
            internal ColorPalette Clone()
            {
                return new ColorPalette
                {
                    PresetName               = PresetName,
                    ColorTransformMode       = ColorTransformMode,
                    BrightnessScale          = BrightnessScale,
                    AlphaScale               = AlphaScale,
                    backColor                = backColor,
                    brightText               = brightText,
                    mediumText               = mediumText,
                    negativeText             = negativeText,
                    deltaImbalanceText       = deltaImbalanceText,
                    deltaImbalanceMediumText = deltaImbalanceMediumText,
                    control                  = control,
                    buttonHighlight          = buttonHighlight,
                    infoHighlight            = infoHighlight,
                    candleOutline            = candleOutline,
                    valueArea                = valueArea,
                    poc                      = poc,
                    vwap                     = vwap,
                    profile                  = profile,
                    profilePocAlpha          = profilePocAlpha,
                    buyColor                 = buyColor,
                    sellColor                = sellColor,
                    neutralColor             = neutralColor,
                    alert                    = alert,
                    negativeDelta            = negativeDelta,
                    priceZoneDefault         = priceZoneDefault,
                    transitionZone           = transitionZone
                };
            }

            /// <summary>
            /// Snapshot of this palette's property values; SerializeColorPalette writes its
            /// Settings.
            /// </summary>
            internal AdPropertyView.PropertySet<ColorPalette> GetPropertySet()
            {
                AdPropertyView.PropertySet<ColorPalette> propertySet = new AdPropertyView.PropertySet<ColorPalette>();

                propertySet.CaptureState (this);

                return propertySet;
            }

            /// <summary>
            /// Turns a level into a factor: with BrightnessScale 1.2, Medium gives 1.2 × 142 / 255
            /// ≈ 0.668. Factors above 1 are possible, and HSLtoRGB or HSBtoRGB clamp the product
            /// later.
            /// </summary>
            internal double Brightness (AdPlotElements.Brightness brightness)
            {
                return BrightnessScale * ((int) brightness / 255.0);
            }

            /// <summary>
            /// Scales and clamps. AlphaScale 1.5 with Medium 175 gives 262, which is clamped to
            /// 255; AlphaScale 0.5 gives 87, because the cast truncates 87.5.
            /// </summary>
            internal int Alpha (AdPlotElements.Alpha alpha)
            {
                return Math.Max (0, Math.Min (255, (int) (AlphaScale * (int) alpha)));
            }

            /// <summary>
            /// Same scale, truncation and clamp as Alpha(), applied to the hint levels; at scale 1,
            /// XxLow gives 32.
            /// </summary>
            internal int HintAlpha (AdPlotElements.HintAlpha hintAlpha)
            {
                return Math.Max (0, Math.Min (255, (int) (AlphaScale * (int) hintAlpha)));
            }

            [AdPropertyViewAttribute (true, false, false)]
            internal string PresetName { get; set; }

            [AdPropertyViewAttribute (true, false, false)]
            internal int ColorTransformMode { get; set; }

            [AdPropertyViewAttribute (true, false, false)]
            internal double BrightnessScale { get; set; }

            [AdPropertyViewAttribute (true, false, false)]
            internal double AlphaScale { get; set; }

            /// <summary>
            /// Applies BrightnessScale to a fixed factor; with a scale of 1.2, GetControlBright's
            /// 1.29 becomes 1.548.
            /// </summary>
            private double getBrightnessTransformWithScaler (double brightnessTransform)
            {
                return BrightnessScale * brightnessTransform;
            }

            /// <summary>
            /// Same scale-and-clamp as Alpha() but for a plain number; GetPocLightAlpha uses it for
            /// its fixed levels.
            /// </summary>
            private int transformAlpha (int alpha)
            {
                return Math.Max (0, Math.Min (255, (int) (AlphaScale * alpha)));
            }

            /// <summary>
            /// The background color with the scaled Medium alpha; the Light variant below uses
            /// MediumLow instead.
            /// </summary>
            internal Color GetBackColorOver()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), backColor);
            }

            internal Color GetBackColorOverLight()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.MediumLow), backColor);
            }

            /// <summary>
            /// Keeps saturation (factor 1.0) and darkens to 71% of the base, further multiplied by
            /// BrightnessScale.
            /// </summary>
            internal Color GetNegativeTextDim()
            {
                return TransformSaturationAndBrighness (negativeText, ColorTransformMode, 1.0, getBrightnessTransformWithScaler (0.71));
            }

            /// <summary>
            /// The control variants differ only in their brightness factor: 1.29 brighter, 0.53
            /// dim, 0.38 background and 0.18 dim background, each multiplied by BrightnessScale.
            /// </summary>
            internal Color GetControlBright()
            {
                return TransformBrighness (control, ColorTransformMode, getBrightnessTransformWithScaler (1.29));
            }

            internal Color GetControlDim()
            {
                return TransformBrighness (control, ColorTransformMode, getBrightnessTransformWithScaler (0.53));
            }

            internal Color GetControlBg()
            {
                return TransformBrighness (control, ColorTransformMode, getBrightnessTransformWithScaler (0.38));
            }

            internal Color GetControlBgDim()
            {
                return TransformBrighness (control, ColorTransformMode, getBrightnessTransformWithScaler (0.18));
            }

            internal Color GetButtonHighlightDim()
            {
                return TransformBrighness (buttonHighlight, ColorTransformMode, getBrightnessTransformWithScaler (0.91));
            }

            internal Color GetInfoHighlightDim()
            {
                return TransformBrighness (infoHighlight, ColorTransformMode, getBrightnessTransformWithScaler (0.96));
            }

            /// <summary>
            /// Replaces the candle outline's alpha with the scaled XLow level, 45 at scale 1.
            /// </summary>
            internal Color GetCandleOutlineAlpha()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.XLow), candleOutline);
            }

            internal Color GetPocAlpha()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), poc);
            }

            /// <summary>
            /// Levels 1, 2 and 3 give alphas 87, 75 and 34. Any other value, including the 4 passed
            /// for the faintest brush, gives 22, and each one goes through AlphaScale.
            /// </summary>
            internal Color GetPocLightAlpha (int alphaLevel)
            {
                int alpha;

                switch (alphaLevel)
                {
                case 1:
                    alpha = 87;
                    break;
                case 2:
                    alpha = 75;
                    break;
                case 3:
                    alpha = 34;
                    break;
                default:
                    alpha = 22;
                    break;
                }

                return Color.FromArgb (transformAlpha (alpha), poc);
            }

            /// <summary>
            /// Saturation drops to 90% and brightness rises by 1.6 × BrightnessScale; the bright
            /// alpha and pen variants below reuse this result.
            /// </summary>
            internal Color GetProfileBright()
            {
                return TransformSaturationAndBrighness (profile, ColorTransformMode, 0.9, getBrightnessTransformWithScaler (1.6));
            }

            internal Color GetProfileAlpha()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.MediumLow), profile);
            }

            /// <summary>
            /// The alpha is replaced by the scaled MediumLow level, whatever alpha GetProfileBright
            /// returned.
            /// </summary>
            internal Color GetProfileBrightAlpha()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.MediumLow), GetProfileBright());
            }

            /// <summary>
            /// Hints are strongly desaturated to 27% and brightened by 1.31 × BrightnessScale;
            /// TransformSaturationAndBrighness shows a worked value.
            /// </summary>
            internal Color GetBuyHint()
            {
                return TransformSaturationAndBrighness (buyColor, ColorTransformMode, 0.27, getBrightnessTransformWithScaler (1.31));
            }

            internal Color GetSellHint()
            {
                return TransformSaturationAndBrighness (sellColor, ColorTransformMode, 0.27, getBrightnessTransformWithScaler (1.31));
            }

            /// <summary>
            /// The neutral hint changes only brightness, so a gray neutral stays gray.
            /// </summary>
            internal Color GetNeutralHint()
            {
                return TransformBrighness (neutralColor, ColorTransformMode, getBrightnessTransformWithScaler (1.23));
            }

            internal Color GetNegativeDeltaDim()
            {
                return TransformBrighness (negativeDelta, ColorTransformMode, getBrightnessTransformWithScaler (0.7));
            }

            /// <summary>
            /// GetProfilePenColor and GetProfileAlphaPenColor return the same value: the profile
            /// color with the scaled Medium alpha.
            /// </summary>
            internal Color GetProfilePenColor()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), profile);
            }

            internal Color GetProfileBrightPenColor()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), GetProfileBright());
            }

            internal Color GetProfileAlphaPenColor()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), profile);
            }

            /// <summary>
            /// The MediumLow alpha from GetProfileBrightAlpha is discarded and replaced by the
            /// scaled Medium level.
            /// </summary>
            internal Color GetProfileBrightAlphaPenColor()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), GetProfileBrightAlpha());
            }

            internal Color GetProfilePocAlphaPenColor()
            {
                return Color.FromArgb (Alpha (AdPlotElements.Alpha.Medium), profilePocAlpha);
            }

            /// <summary>
            /// Brightened by 1.38 × BrightnessScale and keeps the transition zone's own alpha.
            /// </summary>
            internal Color GetTransitionZonePenColor()
            {
                return TransformBrighness (transitionZone, ColorTransformMode, getBrightnessTransformWithScaler (1.38));
            }

            // Setters keep the existing alpha of each color.

            [AdLocalizedPropertyView ("ColorPalette_Category_Text", "ColorPalette_Name_BackColor", true, false, false)]
            internal Color BackColor
            {
                get { return backColor; }
                set { backColor = Color.FromArgb (backColor.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Text", "ColorPalette_Name_BrightText", true, false, false)]
            internal Color BrightText
            {
                get { return brightText; }
                set { brightText = Color.FromArgb (brightText.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Text", "ColorPalette_Name_MediumText", true, false, false)]
            internal Color MediumText
            {
                get { return mediumText; }
                set { mediumText = Color.FromArgb (mediumText.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Text", "ColorPalette_Name_NegativeText", true, false, false)]
            internal Color NegativeText
            {
                get { return negativeText; }
                set { negativeText = Color.FromArgb (negativeText.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Text", "ColorPalette_Name_DeltaImbalanceText", true, false, false)]
            internal Color DeltaImbalanceText
            {
                get { return deltaImbalanceText; }
                set { deltaImbalanceText = Color.FromArgb (deltaImbalanceText.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Text", "ColorPalette_Name_DeltaImbalanceMediumText", true, false, false)]
            internal Color DeltaImbalanceMediumText
            {
                get { return deltaImbalanceMediumText; }
                set { deltaImbalanceMediumText = Color.FromArgb (deltaImbalanceMediumText.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Control", "ColorPalette_Name_Control", true, false, false)]
            internal Color Control
            {
                get { return control; }
                set { control = Color.FromArgb (control.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Control", "ColorPalette_Name_ButtonHighlight", true, false, false)]
            internal Color ButtonHighlight
            {
                get { return buttonHighlight; }
                set { buttonHighlight = Color.FromArgb (buttonHighlight.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Control", "ColorPalette_Name_InfoHighlight", true, false, false)]
            internal Color InfoHighlight
            {
                get { return infoHighlight; }
                set { infoHighlight = Color.FromArgb (infoHighlight.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Candles", "ColorPalette_Name_CandleOutline", true, false, false)]
            internal Color CandleOutline
            {
                get { return candleOutline; }
                set { candleOutline = Color.FromArgb (candleOutline.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Candles", "ColorPalette_Name_ValueArea", true, false, false)]
            internal Color ValueArea
            {
                get { return valueArea; }
                set { valueArea = Color.FromArgb (valueArea.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Candles", "ColorPalette_Name_Poc", true, false, false)]
            internal Color Poc
            {
                get { return poc; }
                set { poc = Color.FromArgb (poc.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Candles", "ColorPalette_Name_Vwap", true, false, false)]
            internal Color Vwap
            {
                get { return vwap; }
                set { vwap = Color.FromArgb (vwap.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Profiles", "ColorPalette_Name_Profile", true, false, false)]
            internal Color Profile
            {
                get { return profile; }
                // With the default profile alpha of 175, setting Color.Blue stores (175, 0, 0,
                // 255); any alpha carried by the assigned value is ignored.
                set { profile = Color.FromArgb (profile.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Profiles", "ColorPalette_Name_ProfilePocAlpha", true, false, false)]
            internal Color ProfilePocAlpha
            {
                get { return profilePocAlpha; }
                set { profilePocAlpha = Color.FromArgb (profilePocAlpha.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Profiles", "ColorPalette_Name_BuyColor", true, false, false)]
            internal Color BuyColor
            {
                get { return buyColor; }
                set { buyColor = Color.FromArgb (buyColor.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Profiles", "ColorPalette_Name_SellColor", true, false, false)]
            internal Color SellColor
            {
                get { return sellColor; }
                set { sellColor = Color.FromArgb (sellColor.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Profiles", "ColorPalette_Name_NeutralColor", true, false, false)]
            internal Color NeutralColor
            {
                get { return neutralColor; }
                set { neutralColor = Color.FromArgb (neutralColor.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Other", "ColorPalette_Name_Alert", true, false, false)]
            internal Color Alert
            {
                get { return alert; }
                set { alert = Color.FromArgb (alert.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Other", "ColorPalette_Name_NegativeDelta", true, false, false)]
            internal Color NegativeDelta
            {
                get { return negativeDelta; }
                set { negativeDelta = Color.FromArgb (negativeDelta.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Other", "ColorPalette_Name_PriceZoneDefault", true, false, false)]
            internal Color PriceZoneDefault
            {
                get { return priceZoneDefault; }
                set { priceZoneDefault = Color.FromArgb (priceZoneDefault.A, value); }
            }

            [AdLocalizedPropertyView ("ColorPalette_Category_Other", "ColorPalette_Name_TransitionZone", true, false, false)]
            internal Color TransitionZone
            {
                get { return transitionZone; }
                set { transitionZone = Color.FromArgb (transitionZone.A, value); }
            }
        }

        /// <summary>
        /// Returns the live instance, not a copy. Changes to it reach brushes and pens only when
        /// palette objects are rebuilt, through SetColorPalette or a ColorsChanged chart event from
        /// another sender.
        /// </summary>
        internal ColorPalette GetColorPalette()
        {
            return colorPalette;
        }

        /// <summary>
        /// The work runs through InvokeOrBeginInvokeOnUi, so it happens on the UI side either
        /// immediately or queued. The old objects are disposed while the old palette is still set,
        /// the new palette is stored, and everything is rebuilt before ColorsChanged is raised with
        /// this instance as sender.
        /// </summary>
        internal void SetColorPalette (ColorPalette colorPalette)
        {
            Ad.AdEvents.InvokeOrBeginInvokeOnUi (new Action (
                delegate
                {
                    disposeColorPaletteObjects();
                    this.colorPalette = colorPalette;
                    initializeColorPaletteObjects();

                    Ad.AdEvents.InvokeEvent (this, new AdPlotElementsEventArgs (AdPlotElementsEventArgsState.ColorsChanged));
                }));
        }

        /// <summary>
        /// Picks the table by sign: positive is buy, negative is sell, and zero is neutral. NaN
        /// fails both comparisons and also gets neutral. fillBrushes fills every Brightness and
        /// Alpha member, so any enum pair resolves.
        /// </summary>
        internal SolidBrush BuySellBrush (double upDownNeutral, Brightness brightness, Alpha alpha)
        {
            return upDownNeutral > 0.0 ? buyBrushes [brightness] [alpha] : upDownNeutral < 0.0 ? sellBrushes [brightness] [alpha] : neutralBrushes [brightness] [alpha];
        }

        internal Pen BuySellPen (double upDownNeutral, Brightness brightness, Alpha alpha)
        {
            return upDownNeutral > 0.0 ? buyPens [brightness] [alpha] : upDownNeutral < 0.0 ? sellPens [brightness] [alpha] : neutralPens [brightness] [alpha];
        }

        /// <summary>
        /// Same sign rule as BuySellBrush, but the tables have only the hint alpha dimension.
        /// </summary>
        internal SolidBrush BuySellHintBrush (double upDownNeutral, HintAlpha hintAlpha)
        {
            return upDownNeutral > 0.0 ? buyHintBrushes [hintAlpha] : upDownNeutral < 0.0 ? sellHintBrushes [hintAlpha] : neutralHintBrushes [hintAlpha];
        }

        internal SolidBrush BuyBrush (Brightness brightness, Alpha alpha)
        {
            return buyBrushes [brightness] [alpha];
        }

        internal Pen BuyPen (Brightness brightness, Alpha alpha)
        {
            return buyPens [brightness] [alpha];
        }

        internal SolidBrush SellBrush (Brightness brightness, Alpha alpha)
        {
            return sellBrushes [brightness] [alpha];
        }

        internal Pen SellPen (Brightness brightness, Alpha alpha)
        {
            return sellPens [brightness] [alpha];
        }

        internal SolidBrush NeutralBrush (Brightness brightness, Alpha alpha)
        {
            return neutralBrushes [brightness] [alpha];
        }

        internal Pen NeutralPen (Brightness brightness, Alpha alpha)
        {
            return neutralPens [brightness] [alpha];
        }

        internal double GetBrightnessValue (Brightness brightness)
        {
            return colorPalette.Brightness (brightness);
        }

        /// <summary>
        /// Returns the AlphaScale-adjusted value, unlike the raw Alpha values baked into the buy,
        /// sell and neutral tables.
        /// </summary>
        internal int GetAlphaValue (Alpha alpha)
        {
            return colorPalette.Alpha (alpha);
        }

        internal int GetHintAlphaValue (HintAlpha hintAlpha)
        {
            return colorPalette.HintAlpha (hintAlpha);
        }

        /// <summary>
        /// Builds every named brush and pen from the current palette, then the buy, sell and
        /// neutral tables, then writes back and axis colors to the chart control. It needs
        /// colorPalette to be set first, and it must run before disposeColorPaletteObjects, which
        /// dereferences the tables created here.
        /// </summary>
        private void initializeColorPaletteObjects()
        {
            BackColorBrush                = new SolidBrush (colorPalette.BackColor);
            BackColorOverBrush            = new SolidBrush (colorPalette.GetBackColorOver());
            BackColorOverLightBrush       = new SolidBrush (colorPalette.GetBackColorOverLight());
            BrightTextBrush               = new SolidBrush (colorPalette.BrightText);
            MediumTextBrush               = new SolidBrush (colorPalette.MediumText);
            NegativeTextBrush             = new SolidBrush (colorPalette.NegativeText);
            NegativeTextDimBrush          = new SolidBrush (colorPalette.GetNegativeTextDim());
            DeltaImbalanceTextBrush       = new SolidBrush (colorPalette.DeltaImbalanceText);
            DeltaImbalanceMediumTextBrush = new SolidBrush (colorPalette.DeltaImbalanceMediumText);
            ControlPen                    = new Pen         (colorPalette.Control, 1);
            ControlBrightPen              = new Pen         (colorPalette.GetControlBright(), 1);
            ControlDimPen                 = new Pen         (colorPalette.GetControlDim(), 1);
            ControlBgBrush                = new SolidBrush (colorPalette.GetControlBg());
            ControlBgDimBrush             = new SolidBrush (colorPalette.GetControlBgDim());
            ButtonHighlightBrush          = new SolidBrush (colorPalette.ButtonHighlight);
            ButtonHighlightDimBrush       = new SolidBrush (colorPalette.GetButtonHighlightDim());
            InfoHighlightBrush            = new SolidBrush (colorPalette.InfoHighlight);
            InfoHighlightDimBrush         = new SolidBrush (colorPalette.GetInfoHighlightDim());
            CandleOutlinePen              = new Pen         (colorPalette.CandleOutline, 1);
            CandleOutlineAlphaPen         = new Pen         (colorPalette.GetCandleOutlineAlpha(), 1);
            VaBrush                       = new SolidBrush (colorPalette.ValueArea);
            PocBrush                      = new SolidBrush (colorPalette.Poc);
            PocAlphaLightBrush            = new SolidBrush (colorPalette.GetPocLightAlpha(1));
            PocAlphaXLightBrush           = new SolidBrush (colorPalette.GetPocLightAlpha(2));
            PocAlphaXxLightBrush          = new SolidBrush (colorPalette.GetPocLightAlpha(3));
            PocAlphaXxxLightBrush         = new SolidBrush (colorPalette.GetPocLightAlpha(4));
            PocPen                        = new Pen         (colorPalette.Poc, 1);
            PocAlphaPen                   = new Pen         (colorPalette.GetPocAlpha(), 1);
            // Built from the Poc color, so it always has the same color as PocBrush.
            MvpBrush                      = new SolidBrush (colorPalette.Poc);
            VwapBrush                     = new SolidBrush (colorPalette.Vwap);
            VwapPen                       = new Pen         (colorPalette.Vwap, 1);
            ProfileBrush                  = new SolidBrush (colorPalette.Profile);
            ProfileBrightBrush            = new SolidBrush (colorPalette.GetProfileBright());
            ProfileAlphaBrush             = new SolidBrush (colorPalette.GetProfileAlpha());
            ProfileBrightAlphaBrush       = new SolidBrush (colorPalette.GetProfileBrightAlpha());
            ProfilePocAlphaBrush          = new SolidBrush (colorPalette.ProfilePocAlpha);
            // Hint brushes reuse the profile colors but replace their alpha with the scaled
            // HintAlpha.XxLow, which is 32 at AlphaScale 1.
            ProfileHintAlphaBrush         = new SolidBrush (Color.FromArgb (colorPalette.HintAlpha (HintAlpha.XxLow), colorPalette.GetProfileAlpha()));
            ProfileBrightHintAlphaBrush   = new SolidBrush (Color.FromArgb (colorPalette.HintAlpha (HintAlpha.XxLow), colorPalette.GetProfileBrightAlpha()));
            ProfilePocHintAlphaBrush      = new SolidBrush (Color.FromArgb (colorPalette.HintAlpha (HintAlpha.XxLow), colorPalette.ProfilePocAlpha));
            ProfilePen                    = new Pen         (colorPalette.GetProfilePenColor(), 1);
            ProfileBrightPen              = new Pen         (colorPalette.GetProfileBrightPenColor(), 1);
            ProfileAlphaPen               = new Pen         (colorPalette.GetProfileAlphaPenColor(), 1);
            ProfileBrightAlphaPen         = new Pen         (colorPalette.GetProfileBrightAlphaPenColor(), 1);
            ProfilePocAlphaPen            = new Pen         (colorPalette.GetProfilePocAlphaPenColor(), 1);
            AlertBrush                    = new SolidBrush (colorPalette.Alert);
            NegativeDeltaPen              = new Pen         (colorPalette.NegativeDelta, 1);
            NegativeDeltaDimPen           = new Pen         (colorPalette.GetNegativeDeltaDim(), 1);
            PriceZoneDefaultBrush         = new SolidBrush (colorPalette.PriceZoneDefault);
            TransitionZoneBrush           = new SolidBrush (colorPalette.TransitionZone);
            TransitionZonePen             = new Pen         (colorPalette.GetTransitionZonePenColor(), 1);

            // Each table gets one inner dictionary per Brightness member (7) and one entry per
            // Alpha member (6), so each color has 42 brushes and 42 pens.
            Array brights = Enum.GetValues (typeof (Brightness));
            Array alphas = Enum.GetValues (typeof (Alpha));

            buyBrushes = new Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> (brights.Length);
            fillBrushes (buyBrushes, colorPalette.BuyColor, brights, alphas);

            sellBrushes = new Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> (brights.Length);
            fillBrushes (sellBrushes, colorPalette.SellColor, brights, alphas);
            
            neutralBrushes = new Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> (brights.Length);
            fillBrushes (neutralBrushes, colorPalette.NeutralColor, brights, alphas);

            buyPens = new Dictionary<Brightness, Dictionary<Alpha, Pen>> (brights.Length);
            // Pens start from a base 10% brighter than the brush color; unlike the Get methods,
            // this factor is not multiplied by BrightnessScale.
            fillPens (buyPens, TransformBrighness (colorPalette.BuyColor, colorPalette.ColorTransformMode, 1.10), brights, alphas);

            sellPens = new Dictionary<Brightness, Dictionary<Alpha, Pen>> (brights.Length);
            fillPens (sellPens, TransformBrighness (colorPalette.SellColor, colorPalette.ColorTransformMode, 1.10), brights, alphas);

            neutralPens = new Dictionary<Brightness, Dictionary<Alpha, Pen>> (brights.Length);
            fillPens (neutralPens, TransformBrighness (colorPalette.NeutralColor, colorPalette.ColorTransformMode, 1.10), brights, alphas);

            // Hint tables have one brush per HintAlpha member (6) and no brightness dimension.
            Array hintAlphas = Enum.GetValues (typeof (HintAlpha));

            buyHintBrushes = new Dictionary<HintAlpha, SolidBrush> (hintAlphas.Length);
            fillHintBrushes (buyHintBrushes, colorPalette.GetBuyHint(), hintAlphas);

            sellHintBrushes = new Dictionary<HintAlpha, SolidBrush> (hintAlphas.Length);
            fillHintBrushes (sellHintBrushes, colorPalette.GetSellHint(), hintAlphas);

            neutralHintBrushes = new Dictionary<HintAlpha, SolidBrush> (hintAlphas.Length);
            fillHintBrushes (neutralHintBrushes, colorPalette.GetNeutralHint(), hintAlphas);

            // These writes change the host chart's own colors; Initialize cached the originals
            // beforehand so Dispose can put them back.
            Ad.AdChartControl.BackColor = colorPalette.BackColor;
            Ad.AdChartControl.AxisColor = colorPalette.BrightText;

            // Setting PriceMarkerColor can throw; the failure is logged and the palette objects
            // built above stay in effect.
            try
            {
                Ad.AdBars.BarsData.PriceMarkerColor = colorPalette.BrightText;
            }
            catch (Exception ex)
            {
                Logger.Log (ManagedLogger.LogLevel.Error, ex, "AdPlotElements.OnInitialize: Couldn't set BarsData.PriceMarkerColor.");
            }
        }

        /// <summary>
        /// The color is converted once. Each non-Bright row scales the third component by
        /// Brightness(bright), so lightness 0.39 with Medium at scale 1 becomes 0.39 × 142 / 255 ≈
        /// 0.217. Each column uses the raw Alpha value as alpha, without AlphaScale.
        /// </summary>
        private void fillBrushes (Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> brushes, Color color, Array brights, Array alphas)
        {
            double[] hsv = colorPalette.ColorTransformMode == 0 ? RGBtoHSL (color) : RGBtoHSB (color);

            foreach (Brightness bright in brights)
            {
                Dictionary<Alpha, SolidBrush> alphaBrushes = new Dictionary<Alpha, SolidBrush> (alphas.Length);

                brushes [bright] = alphaBrushes;

                foreach (Alpha alpha in alphas)
                {
                    // The Bright row skips the HSL/HSB round trip and only applies the alpha, so
                    // full brightness is exactly the given color even when BrightnessScale is not
                    // 1.
                    if (bright == Brightness.Bright)
                    {
                        alphaBrushes [alpha] = new SolidBrush (Color.FromArgb ((int) alpha, color));
                    }
                    else
                    {
                        alphaBrushes [alpha] = new SolidBrush (colorPalette.ColorTransformMode == 0
                                                                                ? HSLtoRGB (hsv [0], hsv [1], hsv [2] * colorPalette.Brightness (bright), (int) alpha)
                                                                                : HSBtoRGB (hsv [0], hsv [1], hsv [2] * colorPalette.Brightness (bright), (int) alpha));
                    }
                }
            }
        }

        /// <summary>
        /// Same layout, rules and Bright shortcut as fillBrushes, producing 1-pixel pens.
        /// </summary>
        private void fillPens (Dictionary<Brightness, Dictionary<Alpha, Pen>> pens, Color color, Array brights, Array alphas)
        {
            double[] hsv = colorPalette.ColorTransformMode == 0 ? RGBtoHSL (color) : RGBtoHSB (color);

            foreach (Brightness bright in brights)
            {
                Dictionary<Alpha, Pen> alphaPens = new Dictionary<Alpha, Pen> (alphas.Length);

                pens [bright] = alphaPens;

                foreach (Alpha alpha in alphas)
                {
                    if (bright == Brightness.Bright)
                    {
                        alphaPens [alpha] = new Pen (Color.FromArgb ((int) alpha, color), 1);
                    }
                    else
                    {
                        alphaPens [alpha] = new Pen (colorPalette.ColorTransformMode == 0
                                                                        ? HSLtoRGB (hsv [0], hsv [1], hsv [2] * colorPalette.Brightness (bright), (int) alpha)
                                                                        : HSBtoRGB (hsv [0], hsv [1], hsv [2] * colorPalette.Brightness (bright), (int) alpha), 1);
                    }
                }
            }
        }

        /// <summary>
        /// Only alpha varies here: the raw HintAlpha value replaces the color's alpha.
        /// </summary>
        private void fillHintBrushes (Dictionary<HintAlpha, SolidBrush> brushes, Color color, Array hintAlphas)
        {
            foreach (HintAlpha hintAlpha in hintAlphas)
                brushes [hintAlpha] = new SolidBrush (Color.FromArgb ((int) hintAlpha, color));
        }

        #endregion
        
        #region Role: Specialized string formatter

        /// <summary>
        /// With roundToK the number is shown in thousands, with one or two decimals and no suffix.
        /// 12,345 / 100 = 123.45, Math.Round gives 123, and / 10 gives 12.3, printed "12.3".
        /// Math.Round rounds halves to even, so −1,250 becomes −12.5, then −12, printed "-1.2".
        /// Without roundToK it prints a whole number with group separators.
        /// </summary>
        internal string FormatMinus (double number, bool roundToK)
        {
            if (double.IsPositiveInfinity (number))
                return Infinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return roundToK ? (Math.Round (number / 100.0) / 10.0).ToString (roundedMinusFormat) : number.ToString (minusFormat);
        }

        /// <summary>
        /// Switches to the thousands form only when the magnitude exceeds the largest value with
        /// maxDigitsBeforeRounding digits. With 4 digits, 9,999 prints "9,999" but 12,345 prints
        /// "12.3"; a count below 1 makes MaxValueOfDigits throw.
        /// </summary>
        internal string FormatMinusToDigits (double number, int maxDigitsBeforeRounding)
        {
            if (double.IsPositiveInfinity (number))
                return Infinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return Math.Abs (number) > MaxValueOfDigits (maxDigitsBeforeRounding) ? (Math.Round (number / 100.0) / 10.0).ToString (roundedMinusFormat) : number.ToString (minusFormat);
        }

        /// <summary>
        /// Both format sections drop the sign, so −1,234 prints "1,234", and either infinity prints
        /// the bare infinity glyph.
        /// </summary>
        internal string FormatNoMinus (double number, bool roundToK)
        {
            if (double.IsInfinity (number))
                return Infinity;

            return roundToK ? (Math.Round (number / 100.0) / 10.0).ToString (roundedNoMinusFormat) : number.ToString (noMinusFormat);
        }

        internal string FormatNoMinusToDigits (double number, int maxDigitsBeforeRounding)
        {
            if (double.IsInfinity (number))
                return Infinity;

            return Math.Abs (number) > MaxValueOfDigits (maxDigitsBeforeRounding) ? (Math.Round (number / 100.0) / 10.0).ToString (roundedNoMinusFormat) : number.ToString (noMinusFormat);
        }

        /// <summary>
        /// Positive values get a leading "+", so 1,234 prints "+1,234"; negatives get "-", and an
        /// exact zero prints "0" with no sign.
        /// </summary>
        internal string FormatPlusMinus (double number, bool roundToK)
        {
            if (double.IsPositiveInfinity (number))
                return PlusInfinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return roundToK ? (Math.Round (number / 100.0) / 10.0).ToString (roundedPlusMinusFormat) : number.ToString (plusMinusFormat);
        }

        internal string FormatPlusMinusToDigits (double number, int maxDigitsBeforeRounding)
        {
            if (double.IsPositiveInfinity (number))
                return PlusInfinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return Math.Abs (number) > MaxValueOfDigits (maxDigitsBeforeRounding) ? (Math.Round (number / 100.0) / 10.0).ToString (roundedPlusMinusFormat) : number.ToString (plusMinusFormat);
        }

        /// <summary>
        /// Always two decimals and no sign: 1,234.5 prints "1,234.50" and −3 prints "3.00"; the
        /// zero section prints "0.0".
        /// </summary>
        internal string FormatNoMinusTwoDecimals (double number)
        {
            return double.IsInfinity (number) ? Infinity : number.ToString (noMinusTwoDecimalFormat);
        }

        /// <summary>
        /// The % in the format multiplies by 100 itself, so callers pass a fraction: 0.256 prints
        /// "+26%".
        /// </summary>
        internal string FormatPlusMinusPercent (double number)
        {
            if (double.IsPositiveInfinity (number))
                return PlusInfinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return number.ToString (plusMinusPercentFormat);
        }

        /// <summary>
        /// Multiplies by 100 explicitly and prints a whole number with no % sign: 0.256 prints "26"
        /// and −0.05 prints "-5".
        /// </summary>
        internal string FormatMinusPercentCompact (double number)
        {
            if (double.IsPositiveInfinity (number))
                return Infinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return (number * 100.0).ToString (minusPercentCompactFormat);
        }

        internal string FormatPlusMinusPercentCompact (double number)
        {
            if (double.IsPositiveInfinity (number))
                return PlusInfinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return (number * 100.0).ToString (plusMinusPercentCompactFormat);
        }

        /// <summary>
        /// One decimal with a minus only for negatives: 2.36 prints "2.4".
        /// </summary>
        internal string FormatMinusMultiple (double number)
        {
            if (double.IsPositiveInfinity (number))
                return Infinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return number.ToString (minusMultipleFormat);
        }

        internal string FormatPlusMinusMultiple (double number)
        {
            if (double.IsPositiveInfinity (number))
                return PlusInfinity;

            if (double.IsNegativeInfinity (number))
                return NegativeInfinity;

            return number.ToString (plusMinusMultipleFormat);
        }

        /// <summary>
        /// Prints the magnitude with a ± prefix for both signs, so 1,234 and −1,234 both print
        /// "±1,234"; the thousands form works as in FormatMinus.
        /// </summary>
        internal string FormatPlusMinusSign (double number, bool roundToK)
        {
            if (double.IsInfinity (number))
                return PlusMinusInfinity;

            return roundToK ? (Math.Round (number / 100.0) / 10.0).ToString (roundedPlusMinusSignFormat) : number.ToString (plusMinusSignFormat);
        }

        internal string FormatPlusMinusSignToDigits (double number, int maxDigitsBeforeRounding)
        {
            if (double.IsInfinity (number))
                return PlusMinusInfinity;

            return Math.Abs (number) > MaxValueOfDigits (maxDigitsBeforeRounding) ? (Math.Round (number / 100.0) / 10.0).ToString (roundedPlusMinusSignFormat) : number.ToString (plusMinusSignFormat);
        }

        /// <summary>
        /// Percent without a % sign and with ± for either sign: 0.256 and −0.256 both print "±26".
        /// </summary>
        internal string FormatPercentCompactWithPlusMinusSign (double number)
        {
            if (double.IsInfinity (number))
                return PlusMinusInfinity;

            return (number * 100.0).ToString (percentCompactWithPlusMinusFormat);
        }

        /// <summary>
        /// One decimal with ± for either sign: −2.36 prints "±2.4".
        /// </summary>
        internal string FormatMultipleWithPlusMinusSign (double number)
        {
            if (double.IsInfinity (number))
                return PlusMinusInfinity;

            return number.ToString (multipleWithPlusMinusFormat);
        }

        /// <summary>
        /// The largest integer with digitCount digits, 10^digitCount − 1: 3 gives 999 and 5 gives
        /// 99,999. The ToDigits formatters use it as the cutoff for the thousands form.
        /// </summary>
        internal int MaxValueOfDigits (int digitCount)
        {
            if (digitCount < 1)
                throw new ArgumentException ("AdPlotElements.MaxValueOfDigits: digitCount must be > 0 (was " + digitCount + ").", "digitCount"); 

            return (int) Math.Pow (10.0, digitCount) - 1;
        }

        #endregion

        #region Role: Chart button

        /// <summary>
        /// Seven ids map to fixed named colors; any other value gets Transparent.
        /// </summary>
        internal Color GetLinkedChartIdColor (LinkedChartId linkedChartId)
        {
            if (linkedChartId == LinkedChartId.One)
                return Color.Turquoise;
            
            if (linkedChartId == LinkedChartId.Two)
                return Color.Thistle;
           
            if (linkedChartId == LinkedChartId.Three)
                return Color.Orange;
 
            if (linkedChartId == LinkedChartId.Four)
                return Color.MediumSeaGreen;
 
            if (linkedChartId == LinkedChartId.Five)
                return Color.Yellow;
 
            if (linkedChartId == LinkedChartId.Six)
                return Color.Lime;
 
            if (linkedChartId == LinkedChartId.Seven)
                return Color.Red;

            return Color.Transparent;
        }

        #endregion

        #region Role: DPI support

        /// <summary>
        /// Sizes are given at 96 DPI; xScale and yScale become DpiX/96 and DpiY/96 once
        /// initializeSizes sees a DPI above 96, so 16 × 12 at 120 DPI becomes 20 × 15.
        /// </summary>
        internal SizeF GetDpiScaledSize (SizeF size)
        {
            return new SizeF (xScale * size.Width, yScale * size.Height);
        }

        /// <summary>
        /// Scales the caller's variable in place, so calling it twice on the same size scales it
        /// twice.
        /// </summary>
        internal void DpiScaleSize (ref SizeF size)
        {
            size.Width *= xScale;
            size.Height *= yScale;
        }

        internal float GetDpiScaledWidth (float width)
        {
            return xScale * width;
        }

        internal float GetDpiScaledHeight (float height)
        {
            return yScale * height;
        }

        /// <summary>
        /// The inverse of GetDpiScaledSize: it multiplies by 96/DPI, so 24 × 18 at 144 DPI returns
        /// 16 × 12. When both scales are 1, the size is returned as is.
        /// </summary>
        internal SizeF GetNativeScaledSize (SizeF size)
        {
            return xScale == 1.0f && yScale == 1.0f ? size : new SizeF (xNativeScale * size.Width, yNativeScale * size.Height);
        }

        #endregion
        
        #region Fields: Private

        /// <summary>
        /// Key under which the palette's XML is kept in the indicator's serialized properties;
        /// initializeColorPalette reads it and handleSerializing rewrites it.
        /// </summary>
        private const string ColorPaletteKey = "AdPlotElements.ColorPalette";

        /// <summary>
        /// Custom numeric formats with three sections, for positive, negative and zero. A leading +
        /// or ± is printed literally, and the rounded forms allow one or two decimals for the
        /// thousands display.
        /// </summary>
        private string minusFormat                  = "#,##0;-#,##0;0";
        private string roundedMinusFormat           = "#,##0.0#;-#,##0.0#;0";
        private string noMinusFormat                = "#,##0;#,##0;0";
        private string roundedNoMinusFormat         = "#,##0.0#;#,##0.0#;0";
        private string plusMinusFormat              = "+#,##0;-#,##0;0";
        private string roundedPlusMinusFormat       = "+#,##0.0#;-#,##0.0#;0";
        private string noMinusTwoDecimalFormat      = "#,###.00;#,###.00;0.0";
        private string plusMinusPercentFormat       = "+#,##0%;-#,##0%;0";
        private string minusPercentCompactFormat    = "#0;-#0;0";
        private string plusMinusPercentCompactFormat = "+#0;-#0;0";
        private string minusMultipleFormat          = "#0.0;-#0.0;0";
        private string plusMinusMultipleFormat      = "+#0.0;-#0.0;0";
        private string plusMinusSignFormat          = "±#,##0;±#,##0;0";
        private string roundedPlusMinusSignFormat   = "±#,##0.0#;±#,##0.0#;0";
        private string percentCompactWithPlusMinusFormat    = "±#0;±#0;0";
        private string multipleWithPlusMinusFormat  = "±#0.0;±#0.0;0";

        // Dpi support
        private float xScale = 1.0f, yScale = 1.0f;
        /// <summary>
        /// The native scales are the inverses, 96/DPI, used by GetNativeScaledSize; all four values
        /// stay 1 until initializeSizes sees a DPI above 96.
        /// </summary>
        private float xNativeScale = 1.0f, yNativeScale = 1.0f;

        // Color palette
        private ColorPalette colorPalette;
        /// <summary>
        /// The chart's colors before this class changed them, captured in Initialize and written
        /// back in Dispose.
        /// </summary>
        private Color backColorCached;
        private Color axisColorCached;
        private Color priceMarkerColorCached;
        /// <summary>
        /// Lookup tables keyed by Brightness and then Alpha, created by
        /// initializeColorPaletteObjects and set to null by disposeColorPaletteObjects;
        /// BuySellBrush and the other accessors throw if called while they are null.
        /// </summary>
        private Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> buyBrushes;
        private Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> sellBrushes;
        private Dictionary<Brightness, Dictionary<Alpha, SolidBrush>> neutralBrushes;
        private Dictionary<Brightness, Dictionary<Alpha, Pen>> buyPens;
        private Dictionary<Brightness, Dictionary<Alpha, Pen>> sellPens;
        private Dictionary<Brightness, Dictionary<Alpha, Pen>> neutralPens;
        private Dictionary<HintAlpha, SolidBrush> buyHintBrushes;
        private Dictionary<HintAlpha, SolidBrush> sellHintBrushes;
        private Dictionary<HintAlpha, SolidBrush> neutralHintBrushes;

        // Reference to owning Indicator.
        private NinjaTrader.Indicator.AuctionDashboard Ad;

        // Subscription references.
        private EventHandler<AdChartEventArgs> chartEventUiHandler;
        /// <summary>
        /// Kept so Dispose can unsubscribe the same delegate instances that Initialize added.
        /// </summary>
        private EventHandler<AdAvEventArgs> avEventUiHandler;

        // Logging.
        private ManagedLogger Logger = ManagedLogger.NoOpLogger;

        #endregion

        #region Operation

        /// <summary>
        /// Ad is set and the logger is swapped before the headless check, so a headless instance
        /// keeps both but builds no palette, fonts, sizes or subscriptions. The chart colors are
        /// cached next, because initializeColorPaletteObjects overwrites them.
        /// </summary>
        internal void Initialize (NinjaTrader.Indicator.AuctionDashboard ad)
        {
            Ad = ad;
            ExchangeManagedLogger (Ad.AdClientDebugger.UiLogger);

            if (Ad.AdIsHeadlessInstance)
                return;

            backColorCached = Ad.AdChartControl.BackColor;
            axisColorCached = Ad.AdChartControl.AxisColor;

            // Reading PriceMarkerColor can throw; on failure the error is logged and the cached
            // field keeps its default Color value, which Dispose later writes back.
            try
            {
                priceMarkerColorCached = Ad.AdBars.BarsData.PriceMarkerColor;
            }
            catch (Exception ex)
            {
                Logger.Log (ManagedLogger.LogLevel.Error, ex, "AdPlotElements.OnInitialize: Couldn't get BarsData.PriceMarkerColor.");
            }

            // The palette is loaded before its brushes and pens, and fonts before sizes; false
            // suppresses the FontsAndSizesChanged event during startup.
            initializeColorPalette();
            initializeColorPaletteObjects();
            initializeFontsAndSizes (false);

            // Subscriptions come last, so no chart or Av event reaches the handlers before the
            // palette, fonts and sizes exist.
            chartEventUiHandler = Ad.AdEvents.UiHandler<AdChartEventArgs> (false, handleChartEvent);
            avEventUiHandler = Ad.AdEvents.UiHandler<AdAvEventArgs> (false, handleAvEvent);
            Ad.AdEvents.ChartEvent += chartEventUiHandler;
            Ad.AdEvents.AvEvent += avEventUiHandler;

            // handleSerializing removes itself on its first call, so the palette is written into
            // the properties once per Initialize.
            Ad.AdProps.Serializing += new EventHandler (handleSerializing);
        }

        /// <summary>
        /// Font size changes rebuild fonts and sizes and announce FontsAndSizesChanged. Color
        /// changes rebuild the palette objects unless this instance sent the event, and auto-scale
        /// changes recompute only PreferredLineSpacing. Each handled state requests a UI refresh;
        /// other states are ignored.
        /// </summary>
        private void handleChartEvent (object sender, AdChartEventArgs e)
        {
            if (e.State == AdChartEventArgsState.FontSizeChanged)
            {
                initializeFontsAndSizes (true);
                e.RequestUiRefresh();
            }
            else if (e.State == AdChartEventArgsState.ColorsChanged)
            {
                if (sender != this)
                {
                    disposeColorPaletteObjects();
                    initializeColorPaletteObjects();
                }

                e.RequestUiRefresh();
            }
            else if (e.State == AdChartEventArgsState.AutoScaleChanged)
            {
                setPreferredLineSpacing (true);
                e.RequestUiRefresh();
            }
        }

        /// <summary>
        /// The Av digit settings feed the Lii and Ia column widths in initializeSizes, so both
        /// fonts and sizes are rebuilt and the change is announced.
        /// </summary>
        private void handleAvEvent (object sender, AdAvEventArgs e)
        {
            if (e.State == AdAvEventArgsState.SizesChanged)
                initializeFontsAndSizes (true);
        }

        /// <summary>
        /// Interlocked.Exchange makes the swap atomic and fenced, so other threads see the new
        /// logger at once; the old logger is dropped.
        /// </summary>
        public void ExchangeManagedLogger (ManagedLogger managedLogger)
        {
            Interlocked.Exchange (ref Logger, managedLogger);
        }

        /// <summary>
        /// Falls back to a default palette when the key is absent, the stored string is empty, or
        /// deserialization returns null, so colorPalette is set whenever this returns normally.
        /// </summary>
        private void initializeColorPalette()
        {
            string serializedColorPalette;
            
            if (Ad.AdProps.TryGetSerialized (ColorPaletteKey, out serializedColorPalette) && !string.IsNullOrEmpty (serializedColorPalette))
            {
                colorPalette = ColorPalette.DeserializeColorPalette (serializedColorPalette);

                if (colorPalette == null)
                    colorPalette = new ColorPalette();
            }
            else
            {
                colorPalette = new ColorPalette();
            }
        }

        /// <summary>
        /// It unsubscribes before writing, so later Serializing events leave the stored palette as
        /// written here; a null serialization leaves any earlier entry in place.
        /// </summary>
        private void handleSerializing (object sender, EventArgs e)
        {
            Ad.AdProps.Serializing -= handleSerializing;

            string serializedColorPalette = ColorPalette.SerializeColorPalette (colorPalette);

            if (serializedColorPalette != null)
            {
                Ad.AdProps.RemoveSerialized (ColorPaletteKey);
                Ad.AdProps.AddSerialized (ColorPaletteKey, serializedColorPalette);
            }
        }

        /// <summary>
        /// Fonts come first because initializeSizes measures with PlainFont and UnderlineFont. The
        /// event is raised only when requested and never for a headless instance.
        /// </summary>
        private void initializeFontsAndSizes (bool raiseEvent)
        {
            initializeFonts();
            initializeSizes();

            if (raiseEvent && Ad != null && !Ad.AdIsHeadlessInstance)
                Ad.AdEvents.InvokeEvent (this, new AdPlotElementsEventArgs (AdPlotElementsEventArgsState.FontsAndSizesChanged));
        }

        /// <summary>
        /// Returns without changes until the UI is alive, leaving any earlier fonts in place.
        /// </summary>
        private void initializeFonts()
        {
            if (Ad == null || !Ad.AdIsUiAlive)
                return;
                
            // The chart FontSize step scales the chart font: 1 gives ×1.125, 2 gives ×1.333, −1
            // gives ×0.889 and −2 gives ×0.778, and any other value leaves it unchanged. An
            // 8-point font at step 1 becomes 9 points.
            PlainFont = new Font (Ad.AdChartControl.Font.Name,
                                                Ad.AdProps.Chart.FontSize == 1 ? Ad.AdChartControl.Font.Size * 1.125f :
                                                Ad.AdProps.Chart.FontSize == 2 ? Ad.AdChartControl.Font.Size * 1.333f :
                                                    Ad.AdProps.Chart.FontSize == -1 ? Ad.AdChartControl.Font.Size * 0.889f :
                                                    Ad.AdProps.Chart.FontSize == -2 ? Ad.AdChartControl.Font.Size * 0.778f : Ad.AdChartControl.Font.Size, Ad.AdChartControl.Font.Style);

            // Style flags are ORed onto PlainFont's own style, so a bold chart font makes every
            // variant in this group bold.
            UnderlineFont          = new Font (PlainFont, PlainFont.Style | FontStyle.Underline);
            StrikeoutFont          = new Font (PlainFont, PlainFont.Style | FontStyle.Strikeout);
            StrikeoutUnderlineFont = new Font (PlainFont, PlainFont.Style | FontStyle.Underline | FontStyle.Strikeout);
            BoldFont               = new Font (PlainFont, PlainFont.Style | FontStyle.Bold);
            BoldUnderlineFont      = new Font (PlainFont, PlainFont.Style | FontStyle.Bold | FontStyle.Underline);
            BoldStrikeoutFont      = new Font (PlainFont, PlainFont.Style | FontStyle.Bold | FontStyle.Strikeout);
            BoldStrikeoutUnderlineFont = new Font (PlainFont, PlainFont.Style | FontStyle.Bold | FontStyle.Strikeout | FontStyle.Underline);
            // LargerFont is created from the name and size only, so it has the regular style even
            // when PlainFont is bold.
            LargerFont             = new Font (PlainFont.Name, PlainFont.Size * 1.125f);
            LargerUnderlineFont    = new Font (LargerFont, LargerFont.Style | FontStyle.Underline);
            LargerBoldFont         = new Font (LargerFont, LargerFont.Style | FontStyle.Bold);
            LargerBoldUnderlineFont = new Font (LargerFont, LargerFont.Style | FontStyle.Bold | FontStyle.Underline);
            // Half of the pixel height; a height of 15 gives 7.5.
            HalfFontHeight         = PlainFont.Height / 2.0f;

            // Design units per pixel of line height. With a line spacing of 2000 units and a
            // PlainFont.Height of 16 px the factor is 125, so a cell ascent of 1600 units becomes
            // 12.8 px.
            float fDesignToPixelUnits = (float) PlainFont.FontFamily.GetLineSpacing (PlainFont.Style) / PlainFont.Height;

            FontAscent                  = PlainFont.FontFamily.GetCellAscent (PlainFont.Style)  / fDesignToPixelUnits;
            FontDescent                 = PlainFont.FontFamily.GetCellDescent (PlainFont.Style) / fDesignToPixelUnits;
            FontEmHeightMinusDescent    = (PlainFont.FontFamily.GetEmHeight (PlainFont.Style) - PlainFont.FontFamily.GetCellDescent (PlainFont.Style)) / fDesignToPixelUnits;
            // With an ascent of 12.8 and a height of 16, the baseline sits 12.8 − 8 = 4.8 px below
            // the line's center.
            FontBaseLineFromCenterY     = FontAscent - (PlainFont.Height * 0.5f);
        }

        /// <summary>
        /// Measures with a Graphics created from the chart panel, so widths follow that panel's
        /// DPI; the using block releases it at the end.
        /// </summary>
        private void initializeSizes()
        {
            if (Ad == null || !Ad.AdIsUiAlive)
                return;
                        
            using (Graphics gfx = Ad.AdChartPanel.CreateGraphics())
            {
                Logger.LogAndPrint (ManagedLogger.LogLevel.Debug, "AdPlotElements.initializeSizes: Dpi=" + gfx.DpiX + "x" + gfx.DpiY);
                
                CapitalDeltaWidth = gfx.MeasureString (CapitalDelta, PlainFont).Width;
                EmDashWidth = gfx.MeasureString (EmDash, PlainFont).Width;
                DoubleBangWidth = gfx.MeasureString (DoubleBang, PlainFont).Width;
                TradeMarkWidth = gfx.MeasureString (TradeMark, PlainFont).Width;
                LeftArrowWidth = gfx.MeasureString (LeftArrow, PlainFont).Width;
                UpArrowWidth = gfx.MeasureString (UpArrow, PlainFont).Width;
                RightArrowWidth = gfx.MeasureString (RightArrow, PlainFont).Width;
                DownArrowWidth = gfx.MeasureString (DownArrow, PlainFont).Width;
                UpDownArrowWidth = gfx.MeasureString (UpDownArrow, PlainFont).Width;
                WhiteSquareWidth = gfx.MeasureString (WhiteSquare, PlainFont).Width;
                RightWhiteTriangleWidth = gfx.MeasureString (RightWhiteTriangle, PlainFont).Width;
                HouseWidth = gfx.MeasureString (House, PlainFont).Width;
                BlackUpTriangleWidth = gfx.MeasureString (BlackUpTriangle, PlainFont).Width;
                BlackRightPointerWidth = gfx.MeasureString (BlackRightPointer, PlainFont).Width;
                BlackDownTriangleWidth = gfx.MeasureString (BlackDownTriangle, PlainFont).Width;
                BlackLeftPointerWidth = gfx.MeasureString (BlackLeftPointer, PlainFont).Width;
                BlackCircleWidth = gfx.MeasureString (BlackCircle, PlainFont).Width;
                LozengeWidth = gfx.MeasureString (Lozenge, PlainFont).Width;
                InverseWhiteCircleWidth = gfx.MeasureString (InverseWhiteCircle, PlainFont).Width;
                SuperScript2Width = gfx.MeasureString (SuperScript2, PlainFont).Width;
                FractionOneQuarterWidth = gfx.MeasureString (FractionOneQuarter, PlainFont).Width;
                FractionOneHalfWidth = gfx.MeasureString (FractionOneHalf, PlainFont).Width;
                FractionThreeQuartersWidth = gfx.MeasureString (FractionThreeQuarters, PlainFont).Width;
                FractionTwoThirdsWidth = gfx.MeasureString (FractionTwoThirds, PlainFont).Width;
                MultiplicationSignWidth = gfx.MeasureString (MultiplicationSign, PlainFont).Width;
                BlackSquareWidth = gfx.MeasureString (BlackSquare, PlainFont).Width;
                BangWidth = gfx.MeasureString (Bang, PlainFont).Width;
                CapitalTauWidth = gfx.MeasureString (CapitalTau, PlainFont).Width;
                CapitalLamdaWidth = gfx.MeasureString (CapitalLamda, PlainFont).Width;
                CapitalBetaWidth = gfx.MeasureString (CapitalBeta, PlainFont).Width;
                SpaceWidth = gfx.MeasureString (" ", PlainFont).Width;

                // DigitWidth is the widest of the ten digits, so giving each digit that width
                // keeps columns of numbers aligned.
                DigitWidth = 0.0f;
                
                for (int i = 0; i <= 9; ++i)
                    DigitWidth = Math.Max (DigitWidth, gfx.MeasureString (i.ToString(), PlainFont).Width);

                // Set DPI scale factors if this system is running hi-DPI.
                if (gfx.DpiX > 96.0f)
                {
                    // At 144 DPI, xScale is 1.5 and xNativeScale about 0.667. At 96 DPI or below
                    // neither factor is written, so each keeps its current value, which is 1 on
                    // the first run.
                    xScale = gfx.DpiX / 96.0f;
                    xNativeScale = 96.0f / gfx.DpiX;
                }
                if (gfx.DpiY > 96.0f)
                {
                    yScale = gfx.DpiY / 96.0f;
                    yNativeScale = 96.0f / gfx.DpiY;
                }

                // Button sizes are set after the scale factors because they multiply by them; a 16
                // × 12 button at 144 DPI becomes 24 × 18.
                ChartButtonHorizontalSize = new SizeF (xScale * 16.0f,
                                                       yScale * 12.0f);
                ChartButtonVerticalSize = new SizeF (xScale * 12.0f,
                                                     yScale * 16.0f);
                ChartButtonDoubleTallVerticalSize = new SizeF (xScale * 12.0f,
                                                               yScale * 28.0f);
                ChartButtonSquareSize = new SizeF (xScale * 16.0f,
                                                   yScale * 16.0f);
                ChartButtonDoubleTallSquareSize = new SizeF (xScale * 16.0f,
                                                             yScale * 28.0f);
                ChartButtonTripleTallSquareSize = new SizeF (xScale * 16.0f,
                                                             yScale * 40.0f);

                BarOutlineSpacing = xScale * 10.0f;
                MinTextBarOutlineSpacing = xScale *  4.0f;
                MicroBarOutlineSpacing = 2.0f;
                SessionProfileOutlineSpacing = xScale * 18.0f;
                MinPocHeight = yScale * 8.0f;
                
                MaxBarTrapMarkerSize = new SizeF (xScale * 9.0f, yScale * 7.0f);
                MaxBarMvpMarkerSize = new SizeF (xScale * 8.0f, yScale * 13.0f);
                
                // Four scaled pixels plus a fixed 2; at 144 DPI that is 4 × 1.5 + 2 = 8.
                BarsHeatWidth = (xScale * 4.0f) + 2.0f;
                
                // Text column widths are sample numbers measured in UnderlineFont plus fixed
                // padding, so they follow the current font rather than the DPI factors.
                LimitedBuySellTextWidth = gfx.MeasureString ("19,99919,999", UnderlineFont).Width + 8.0f;
                MinBuySellTextWidth = gfx.MeasureString ("99.999.9", UnderlineFont).Width + 10.0f;
                LimitedTextWidth = gfx.MeasureString ("19,999", UnderlineFont).Width + 8.0f;
                MinTextWidth = gfx.MeasureString ("99.9", UnderlineFont).Width + 10.0f;
                MicroWidth = xScale * 12.0f;
                // PlainFont.Height is a whole number of pixels, so this is height + 1; a height of
                // 15 gives 16.
                DeltaRectHeight = (float) Math.Round (PlainFont.Height + 1.0f);
                ThinDeltaRectHeight = yScale * 9.0f;
                MinTextHeight = FontAscent - 1.0f;

                // Passes false because initializeFontsAndSizes raises FontsAndSizesChanged itself
                // when asked.
                setPreferredLineSpacing (false);

                // Additional Av plotting.
                LiiSentimentHeight = yScale * 110.0f;
                // Reuses the vertical button width, so it follows xScale.
                LiiSentimentWidth = ChartButtonVerticalSize.Width;
                // Sized for the widest volume and change the digit settings allow. With 5 and 4
                // digits the text is "99,999" and "+9,999" separated by three spaces, plus 2 px; a
                // setting below 1 makes MaxValueOfDigits throw here.
                LiiPriceWidth = gfx.MeasureString (FormatNoMinusToDigits (MaxValueOfDigits (Ad.AdProps.Av.LiiVolumeDigits), Ad.AdProps.Av.LiiVolumeDigits)
                                                                    + "   " + FormatPlusMinusToDigits (MaxValueOfDigits (Ad.AdProps.Av.LiiVolumeChangeDigits), Ad.AdProps.Av.LiiVolumeChangeDigits),
                                                   PlainFont).Width + 2;
                // The alert column fits the wider of the delta glyph and the double-bang glyph.
                LiiAlertWidth = Math.Max (CapitalDeltaWidth, DoubleBangWidth);

                IaLiftLowerColumnWidth = UpArrowWidth;
                // The delta column holds the double-bang glyph, a space and the largest signed
                // delta for IaDeltaDigits, measured in UnderlineFont.
                IaDeltaColumnWidth = gfx.MeasureString (DoubleBang + " " + FormatPlusMinusToDigits (MaxValueOfDigits (Ad.AdProps.Av.IaDeltaDigits), Ad.AdProps.Av.IaDeltaDigits), UnderlineFont).Width;
                IaInsideVolumeWidth = gfx.MeasureString (FormatNoMinusToDigits (MaxValueOfDigits (Ad.AdProps.Av.IaInsideVolumeDigits), Ad.AdProps.Av.IaInsideVolumeDigits), UnderlineFont).Width;
                // The event column fits the wider of two layouts: parentheses with the down and
                // up-down arrows, or the left and up-down arrows.
                IaEventColumnWidth = Math.Max (gfx.MeasureString ("()", PlainFont).Width + DownArrowWidth + UpDownArrowWidth, LeftArrowWidth + UpDownArrowWidth);
                IaTradeVolumeWidth = gfx.MeasureString (FormatNoMinusToDigits (MaxValueOfDigits (Ad.AdProps.Av.IaTradeVolumeDigits), Ad.AdProps.Av.IaTradeVolumeDigits), UnderlineFont).Width;
                // Takes at least half of MinBuySellTextWidth; otherwise it is the largest value
                // for IaCumVolumeDigits plus twice the sorted-prices text padding and 2 px.
                IaCumVolumeWidth = Math.Max (MinBuySellTextWidth * 0.5f, gfx.MeasureString (FormatNoMinusToDigits (MaxValueOfDigits (Ad.AdProps.Av.IaCumVolumeDigits), Ad.AdProps.Av.IaCumVolumeDigits), UnderlineFont).Width
                                                                                               + AdSortedPricesComponent < Com.CalriNo.TickUpDownVolume.BarData, Com.CalriNo.TickUpDownVolume.PriceData>.TextPadding
                                                                                               + AdSortedPricesComponent < Com.CalriNo.TickUpDownVolume.BarData, Com.CalriNo.TickUpDownVolume.PriceData>.TextPadding + 2.0f);
                AvLastTickWidth = UpDownArrowWidth;
                // At least 10 scaled pixels, even when the bang glyph is narrower.
                AdAlertsWidth = Math.Max (xScale * 10.0f, gfx.MeasureString (Bang, PlainFont).Width);
            }
        }

        /// <summary>
        /// Tears down only a non-headless instance that has an Ad, matching Initialize's early
        /// return. Events are detached first so no handler rebuilds objects during release; then
        /// the cached chart colors are written back and the fonts and palette objects are disposed.
        /// </summary>
        public void Dispose()
        {
            if (Ad != null && !Ad.AdIsHeadlessInstance)
            {
                Ad.AdEvents.ChartEvent -= chartEventUiHandler;
                Ad.AdEvents.AvEvent -= avEventUiHandler;

                // The null check and the catch blocks let font and brush disposal continue even
                // when restoring the chart colors fails.
                if (Ad.AdChartControl != null)
                {
                    try
                    {
                        Ad.AdChartControl.BackColor = backColorCached;
                        Ad.AdChartControl.AxisColor = axisColorCached;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogAndPrint (ManagedLogger.LogLevel.Debug, ex, "AdPlotElements.Dispose: Couldn't reset ChartControl Colors.");
                    }
                }

                try
                {
                    Ad.AdBars.BarsData.PriceMarkerColor = priceMarkerColorCached;
                }
                catch (Exception ex)
                {
                    Logger.LogAndPrint (ManagedLogger.LogLevel.Debug, ex, "AdPlotElements.Dispose: Couldn't reset BarsData.PriceMarkerColor.");
                }

                PlainFont.Dispose();
                UnderlineFont.Dispose();
                StrikeoutFont.Dispose();
                StrikeoutUnderlineFont.Dispose();
                BoldFont.Dispose();
                BoldUnderlineFont.Dispose();
                BoldStrikeoutFont.Dispose();
                BoldStrikeoutUnderlineFont.Dispose();
                LargerFont.Dispose();
                LargerUnderlineFont.Dispose();
                LargerBoldFont.Dispose();
                LargerBoldUnderlineFont.Dispose();
    
                disposeColorPaletteObjects();
            }
        }

        /// <summary>
        /// Releases every brush and pen that initializeColorPaletteObjects created and then sets
        /// the tables to null, so each call needs an initialize in between; two calls in a row
        /// would dereference a null table.
        /// </summary>
        private void disposeColorPaletteObjects()
        {
            BackColorBrush.Dispose();
            BackColorOverBrush.Dispose();
            BackColorOverLightBrush.Dispose();
            BrightTextBrush.Dispose();
            MediumTextBrush.Dispose();
            NegativeTextBrush.Dispose();
            NegativeTextDimBrush.Dispose();
            DeltaImbalanceTextBrush.Dispose();
            DeltaImbalanceMediumTextBrush.Dispose();
            ControlPen.Dispose();
            ControlBrightPen.Dispose();
            ControlDimPen.Dispose();
            ControlBgBrush.Dispose();
            ControlBgDimBrush.Dispose();
            ButtonHighlightBrush.Dispose();
            ButtonHighlightDimBrush.Dispose();
            InfoHighlightBrush.Dispose();
            InfoHighlightDimBrush.Dispose();
            CandleOutlinePen.Dispose();
            CandleOutlineAlphaPen.Dispose();
            VaBrush.Dispose();
            PocBrush.Dispose();
            PocAlphaLightBrush.Dispose();
            PocAlphaXLightBrush.Dispose();
            PocAlphaXxLightBrush.Dispose();
            PocAlphaXxxLightBrush.Dispose();
            PocPen.Dispose();
            PocAlphaPen.Dispose();
            MvpBrush.Dispose();
            VwapBrush.Dispose();
            VwapPen.Dispose();
            ProfileBrush.Dispose();
            ProfileBrightBrush.Dispose();
            ProfileAlphaBrush.Dispose();
            ProfileBrightAlphaBrush.Dispose();
            ProfilePocAlphaBrush.Dispose();
            ProfileHintAlphaBrush.Dispose();
            ProfileBrightHintAlphaBrush.Dispose();
            ProfilePocHintAlphaBrush.Dispose();
            ProfilePen.Dispose();
            ProfileBrightPen.Dispose();
            ProfileAlphaPen.Dispose();
            ProfileBrightAlphaPen.Dispose();
            ProfilePocAlphaPen.Dispose();
            AlertBrush.Dispose();
            NegativeDeltaPen.Dispose();
            NegativeDeltaDimPen.Dispose();
            PriceZoneDefaultBrush.Dispose();
            TransitionZoneBrush.Dispose();
            TransitionZonePen.Dispose();

            // Each table holds one inner dictionary per Brightness member, so both levels are
            // walked to reach every brush or pen.
            foreach (Dictionary<Alpha, SolidBrush> alphas in buyBrushes.Values)
                foreach (SolidBrush brush in alphas.Values)
                    brush.Dispose();

            buyBrushes = null;

            foreach (Dictionary<Alpha, SolidBrush> alphas in sellBrushes.Values)
                foreach (SolidBrush brush in alphas.Values)
                    brush.Dispose();

            sellBrushes = null;
            
            foreach (Dictionary<Alpha, SolidBrush> alphas in neutralBrushes.Values)
                foreach (SolidBrush brush in alphas.Values)
                    brush.Dispose();

            neutralBrushes = null;

            foreach (Dictionary<Alpha, Pen> alphas in buyPens.Values)
                foreach (Pen pen in alphas.Values)
                    pen.Dispose();

            buyPens = null;

            foreach (Dictionary<Alpha, Pen> alphas in sellPens.Values)
                foreach (Pen pen in alphas.Values)
                    pen.Dispose();

            sellPens = null;
            
            foreach (Dictionary<Alpha, Pen> alphas in neutralPens.Values)
                foreach (Pen pen in alphas.Values)
                    pen.Dispose();

            neutralPens = null;

            foreach (SolidBrush brush in buyHintBrushes.Values)
                brush.Dispose();

            buyHintBrushes = null;
                    
            foreach (SolidBrush brush in sellHintBrushes.Values)
                brush.Dispose();

            sellHintBrushes = null;
            
            foreach (SolidBrush brush in neutralHintBrushes.Values)
                brush.Dispose();

            neutralHintBrushes = null;
        }

        /// <summary>
        /// Needs PlainFont, so it does nothing before initializeFonts has run. A height of 15 with
        /// a setting of 1.2 gives 18 px; the event is raised only on the auto-scale path, and
        /// initializeSizes passes false.
        /// </summary>
        private void setPreferredLineSpacing (bool raiseEvent)
        {
            if (Ad != null && PlainFont != null)
            {
                PreferredLineSpacing = PlainFont.Height * Ad.AdProps.Chart.PreferredLineSpacing;

                if (raiseEvent)
                    Ad.AdEvents.InvokeEvent (this, new AdPlotElementsEventArgs (AdPlotElementsEventArgsState.FontsAndSizesChanged));
            }
        }

        #endregion
    }
}
