/*
 * Draws a 2D side view of a beam with SkiaSharp: the beam body, its supports and span dimensions,
 * plus whatever Context selects (stacked uniform loads, point loads and walls, end brackets or web
 * holes). DoRebuild renders into an offscreen SKBitmap (saveBitmap), and OnCanvasViewPaintSurface
 * copies that bitmap to the SKCanvasView. The bitmap exists only after the first paint event, so
 * Rebuild calls made before then draw nothing. DoRebuild also sets the shared layout state
 * (mScale, beamtop and the scaled* sizes) that every Draw* helper reads, so the helpers only give
 * correct results when called from inside it. Geometry comes from the ScreenViewModel's
 * span/support collection and a snapshot of its loads held in mAllLoads.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

using designIT7.ViewModels;
using designIT7.Models;
using solsaFen;
using solsaFen.calsavikLoads;
using solsaFen.Parameters;
using solsaFen.Matrix;

using Microsoft.Maui.Graphics;


#endregion using

namespace designIT7.Views
{
	/// <summary>
	/// ContentView that hosts one SKCanvasView. All drawing coordinates are in beam-length units
	/// and become pixels through the canvas scale that DoRebuild applies.
	/// </summary>
	public class TwoDImageViewOld : ContentView
	{
		#region Events

		/// <summary>
		/// Raised from the paint handler after a size change, once the bitmap has been recreated
		/// and redrawn, so listeners can react to the new size.
		/// </summary>
		public event EventHandler ForceReDraw;

		#endregion Events

		#region Declaration Section

		/// <summary>
		/// Selects which layers DoRebuild draws and GetMaxHeight sizes for. Several values share
		/// branches; for example, RoofLoads draws both the stacked roof bars and the roof point
		/// loads.
		/// </summary>
		public enum eContext
		{
			SpansAndSupports,
			JoistHoles,
			DeadLoads,
			LiveLoads,
			PerpWalls,
			DeadAndLiveLoads,
			AllLoads,
			FLW,
			FloorAreaConcentrated,
			RoofAreaConcentrated,
			RoofLoads,
			Brackets
		}

		/// <summary>
		/// End mark that DrawCappedDimensionLine puts at each end of a dimension line: a short
		/// slash or a small filled dot.
		/// </summary>
		public enum eDimensionCaps
		{
			slash,
			circle
		}

		/// <summary>
		/// Chooses which end supports DrawSupportsBrackets draws. In Brackets context, DoRebuild
		/// puts a red bracket at each end whose support is left out. The value both draws only the
		/// interior supports and no bracket.
		/// </summary>
		public enum eDrawBrackets
		{
			both,
			left,
			right,
			none,
		}

		/// <summary>
		/// Pixels per model unit, set by DoRebuild as bitmap width / (total beam length + 200).
		/// Most pixel sizes in the helpers are divided by it, so strokes and text keep a fixed
		/// screen size at any zoom.
		/// </summary>
		private float mScale = 0f;
		/// <summary>
		/// Ratio of the view's width to the bitmap's pixel width, recomputed on every DoRebuild.
		/// </summary>
		private float canvasToviewscale;
		/// <summary>
		/// Y of the beam's top edge in model units. Loads, walls and hole dimensions above the
		/// beam, and supports and span dimensions below it, are all placed relative to this value.
		/// </summary>
		private float beamtop;

		/// <summary>
		/// Only the parameterized constructor creates this canvas and makes it the Content; the
		/// parameterless constructor leaves it null.
		/// </summary>
		public SKCanvasView canvasView;

		/// <summary>
		/// Offscreen drawing target with the same pixel size as the canvas surface. It is null
		/// until the first paint and is recreated whenever the surface size changes.
		/// </summary>
		private SKBitmap saveBitmap;

		/// <summary>
		/// Fixed pixel sizes converted to model units by dividing by the scale: tail 50 px, gap 5
		/// px, support height 25 px. At 0.2 px per unit these become 250, 25 and 125 units.
		/// </summary>
		private float scaledBeamTail = 0;
		private float scaledSupportGap = 0;
		private float scaledSupportHeight = 0;
		private float scaledStrokeWidth = 0;
		private float scaledDimensionStrokeWidth = 0;

		private float scaledDiminsionHeightAllowance = 0;
		private float scaledStandardTopMargin = 0;
		private float scaledConcentratedLineLen = 0;

		/// <summary>
		/// Bitmap height in model units. Outside JoistHoles context, beamtop is measured up from
		/// this value so the beam sits low in the drawing.
		/// </summary>
		private float scaledCanvasHeight = 0;

		/// <summary>
		/// Hole being edited. In JoistHoles context it is drawn alongside the saved holes;
		/// Rebuild(HoleModel) sets it and it stays set for later rebuilds.
		/// </summary>
		private HoleModel mTempHole = null;

		/// <summary>
		/// The GripForm orange shades fill and stripe the beam body in DrawBeam.
		/// </summary>
		SKColor GripFormOrange = new SKColor(226, 131, 56);
		SKColor GripFormOrangeDark = new SKColor(152, 72, 43);
		SKColor GripFormOrangeLight = new SKColor(234, 144, 65);
		SKColor GripFormBlue = new SKColor(111, 162, 169);
		SKColor GripFormBlueDark = new SKColor(187, 32, 60);
		SKColor LVLColor = new SKColor(230, 209, 161);
		SKColor LVLColorDark = new SKColor(210, 188, 142);

		/// <summary>
		/// Surface size the current bitmap was made for; the paint handler compares it with each
		/// new surface size to decide whether to rebuild.
		/// </summary>
		private SKSize mSaveSize;
		/// <summary>
		/// Info from the last paint surface. DoRebuild reads its Width and Height, so the paint
		/// handler must store it before calling DoRebuild.
		/// </summary>
		private SKImageInfo info;
		/// <summary>
		/// Becomes true after the first paint; Rebuild(HoleModel) does not draw until then.
		/// </summary>
		private bool infoset = false;
		private SKSurface surface;
		/// <summary>
		/// Source of spans, supports, loads and holes. Every drawing path dereferences it, so the
		/// view needs the parameterized constructor.
		/// </summary>
		private ScreenViewModel mScreenViewModel;
		public int GraphDecimalPoints = 1;

		public eContext Context { get; set; }

		#endregion Declaration Section

		#region Variables_Private

		private SKColor mAxisColor = SKColors.Gray;
		private SKColor mAxisScaleMarkerColor = SKColors.Gray;
		private bool mInversYAxis = true;
		/// <summary>
		/// Snapshot of the view model's loads, taken by the Rebuild overloads. It is a clone except
		/// in Rebuild(HoleModel), and supplies the point loads and walls.
		/// </summary>
		private calsavikAllLoads mAllLoads;
		/// <summary>
		/// Pixel Y of the lowest annotation drawn, written by DrawDimensions and DrawWebHoles; it
		/// stays -1 until one of them runs.
		/// </summary>
		private double mBottomOfDrawing = -1;
		public float StrokeWidth { get; set; } = 2;
		public float DimensionStrokeWidth { get; set; } = 1;
		public bool DrawAsSolid = false;
		/// <summary>
		/// Beam depth in model units, so it is drawn to the same scale as the length. SetBeamHeight
		/// fills it from the section depth or defaults it to 150.
		/// </summary>
		private int BeamHeight = 150;
		/// <summary>
		/// Set from outside. It drives the beam depth and the flange lines, and DrawWebHoles reads
		/// its Product to decide whether to shade regions, so it must be set for hole drawings.
		/// </summary>
		public calsavikCS_ProductAndSection ProductAndSection;
		private SKColor mClrBeamOutline = SKColors.Black;
		private SKColor mClrDimension = SKColors.Gray;
		private SKColor mClrDimensionDark = SKColors.Gray;
		private SKColor mClrBeamFill = SKColors.White;
		private SKColor mClrDiscreteRestraint = SKColors.Black;
		private SKColor mClrContinuousRestraint = SKColors.Black;
		private SKColor mClrDiscreteGenericLoad = SKColors.LightGreen;
		private SKColor mClrDiscreteGenericLoadNegative = SKColors.LightBlue;
		private SKColor mClrContinuousGenericLoad = SKColors.Green;
		private SKColor mBackgroundSKColor = SKColors.White;
		private SKColor m_HighlightColor = SKColors.Orange;
		/// <summary>
		/// Position of a wall or point load being placed, or -1 for none. The Rebuild overloads
		/// that take it reset it to -1 after drawing, so the item appears in one render only.
		/// </summary>
		private int mTempWallPos = -1;

		#endregion Variables_Private


		#region Constructors

		/// <summary>
		/// Creates an empty view with no canvas and no view model; Rebuild and GetImageBytes need
		/// the other constructor.
		/// </summary>
		public TwoDImageViewOld()
		{
		}

		/// <summary>
		/// Stores the view model, reads the beam depth and hosts a new SKCanvasView whose
		/// PaintSurface event drives all on-screen drawing. No bitmap exists yet; the first paint
		/// creates it.
		/// </summary>
		public TwoDImageViewOld(ScreenViewModel screenviewmodel)
		{
			try
			{
				mScreenViewModel = screenviewmodel;
				mSaveSize = new SKSize(0, 0);
				Margin = new Thickness(10);
				SetBeamHeight();
				canvasView = new SKCanvasView();
				canvasView.PaintSurface += OnCanvasViewPaintSurface;
				Content = canvasView;
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "Error");
            }
        }

		#endregion Constructors

		/// <summary>
		/// Redraws the bitmap with the current Context and all supports. Because &amp; binds
		/// tighter than |, the test reads "Context is SpansAndSupports, or AllLoads is not null",
		/// and the non-short-circuit operators evaluate both sides either way.
		/// </summary>
		public void Rebuild()
        {
			if (Context == eContext.SpansAndSupports | Context != eContext.SpansAndSupports & mScreenViewModel.AllLoads != null)
            {
				if (mScreenViewModel.AllLoads != null)
				{
					// Cloned only when loads are present; in SpansAndSupports context with no
					// loads, mAllLoads keeps whatever it held before.
					mAllLoads = mScreenViewModel.AllLoads.Clone();
				}
				SetBeamHeight();
				// Draws into the offscreen bitmap only; the canvas shows the result on its next
				// PaintSurface.
				DoRebuild(null, eDrawBrackets.none); 
            }
		}

		/// <summary>
		/// Draws once in the given context with a temporary wall or point load at tempwallPos
		/// (model units), then clears that position.
		/// </summary>
		public void Rebuild(int tempwallPos,eContext context)
		{
			Context = context;
			mTempWallPos = tempwallPos;
			mAllLoads = mScreenViewModel.AllLoads.Clone();
			SetBeamHeight();
			DoRebuild(null, eDrawBrackets.none);
			// Reset here so later rebuilds do not show the temporary item.
			mTempWallPos = -1;
		}

		/// <summary>
		/// Same as the previous overload, but also chooses which end supports and brackets are
		/// drawn.
		/// </summary>
		public void Rebuild(int tempwallPos, eContext context, eDrawBrackets drawEnds)
		{
			Context = context;
			mTempWallPos = tempwallPos;
			mAllLoads = mScreenViewModel.AllLoads.Clone();
			SetBeamHeight();
			DoRebuild(null, drawEnds);
			mTempWallPos = -1;
		}


		/// <summary>
		/// Redraws with a hole being edited. It uses the view model's loads directly, without
		/// cloning them or refreshing the beam depth, and only draws after the first paint has set
		/// info. The hole stays in mTempHole for later rebuilds.
		/// </summary>
		public void Rebuild(HoleModel TempHole)
		{
			mAllLoads = mScreenViewModel.AllLoads;
			mTempHole = TempHole;
			if (infoset)
			{ DoRebuild(TempHole); }
		}

		/// <summary>
		/// Sets the context and the end-support choice, then draws. Both settings remain for later
		/// calls to the parameterless Rebuild.
		/// </summary>
		public void Rebuild(eContext context, eDrawBrackets drawEndSupports)
		{
			Context = context;
			mAllLoads = mScreenViewModel.AllLoads.Clone();
			SetBeamHeight();
			DoRebuild(null, drawEndSupports);
		}

		/// <summary>
		/// Recomputes scale and layout and repaints the whole bitmap. It does nothing until the
		/// paint handler has created saveBitmap, or when there is no span collection. Layers are
		/// drawn in this order: beam and supports, brackets, dimensions, UDL or stacked loads,
		/// holes or walls, and flange lines last. Exceptions go to the global handler and leave the
		/// bitmap as far as it was drawn.
		/// </summary>
		private void DoRebuild(HoleModel TempHole, eDrawBrackets drwSupports = eDrawBrackets.none)
		{
			try
			{
				if (saveBitmap != null)
				{
					using (var cnv = new SKCanvas(saveBitmap))
					{
						{
							if (mScreenViewModel.SpanSuppColl != null)
							{
								// Fits the beam plus 200 units of margin into the bitmap width.
								// Example: a 1200 px bitmap and a 5800-unit beam give 1200 / 6000
								// = 0.2 px per unit, so scaledBeamTail = 250, scaledSupportGap =
								// 25 and scaledSupportHeight = 125 units.
								float scaleX = info.Width / ((float)mScreenViewModel.SpanSuppColl.TotalLengthSpansAndSupports + 200f);
								scaledBeamTail = 50f / scaleX;
								scaledSupportGap = 5f / scaleX;
								scaledSupportHeight = 25.0F / scaleX;

								float maxheight = GetMaxHeight();

								mScale = scaleX;

								// Canvas height in model units, e.g. 600 px / 0.2 = 3000.
								scaledCanvasHeight = info.Height / mScale;

								// In JoistHoles context the beam sits near the top, leaving room
								// above for hole position dimensions. At scale 0.2 that is 250 +
								// 2·25 = 300 units with no holes, or 2·250 + 5·25 = 625 with
								// holes.
								if (Context == eContext.JoistHoles)
								{
									if (mScreenViewModel.HoleItems.Count == 0)
									{
										beamtop = scaledBeamTail + scaledSupportGap * 2;
									}
									else
									{
										beamtop = scaledBeamTail + scaledBeamTail + scaledSupportGap * 5;
									}
								}
								else
								{
									// In other contexts the beam sits low so loads and walls can
									// stack above it. For a 150-unit beam: 3000 − 125 − 4·25 − 150
									// − 250 = 2375, which leaves the space below for supports and
									// span dimensions.
									beamtop = scaledCanvasHeight - scaledSupportHeight - scaledSupportGap * 4 - BeamHeight - scaledBeamTail;
								}

								canvasToviewscale = (float)(base.Width / saveBitmap.Width);

								// Scaling first makes the following translate, and every later
								// coordinate, model units. The 100-unit shift centres the beam
								// within its 200-unit margin.
								cnv.Scale(mScale, mScale);
								cnv.Translate(100, 0);

								// Clear with no colour wipes the whole bitmap to transparent,
								// whatever transform is in effect.
								cnv.Clear();

								DrawBeamAndSupportsBrackets(cnv, drwSupports);
								// With drwSupports right, the first support is left out, so a
								// bracket goes at the left end (x = 0, extending right). With
								// left, the last support is left out and a bracket goes at the
								// right end, extending left. With none, both brackets are drawn.
								if (Context == eContext.Brackets)
								{
									if (drwSupports == eDrawBrackets.right) { DrawBrackets(cnv, 0, 1); }
									if (drwSupports == eDrawBrackets.left) { DrawBrackets(cnv, TotalBeamLength, -1); }
									if (drwSupports == eDrawBrackets.none) { DrawBrackets(cnv, 0, 1); DrawBrackets(cnv, TotalBeamLength, -1); }
									DrawDimensionForBrackets(cnv);
								}
								// Holes and brackets contexts draw their own dimensions.
								if (Context != eContext.JoistHoles && Context != eContext.Brackets)
								{ DrawDimensions(cnv); }
								// DeadLoads and LiveLoads draw each UDL as its own bar; the
								// combined contexts draw stacked segments from BreakUpLoads.
								if (Context == eContext.DeadLoads | Context == eContext.LiveLoads)
								{ DrawUDLLoads(cnv); }
								else if (Context == eContext.DeadAndLiveLoads | Context == eContext.FLW | Context == eContext.RoofLoads)
								{ DrawAllLoads(cnv); }
								else if (Context == eContext.AllLoads)
								{ DrawAllLoads(cnv); }
								// RoofLoads and AllLoads also draw point loads and walls above the
								// stacked bars. JoistHoles draws walls through DrawWebHoles
								// instead.
								if (Context == eContext.JoistHoles)
								{ DrawWebHoles(cnv); }
								else if (Context == eContext.PerpWalls | Context == eContext.FloorAreaConcentrated | Context == eContext.RoofLoads | Context == eContext.AllLoads)
								{
									DrawConcentratedLoadsAndWalls(cnv, true);
								}
								// Flange lines are drawn last so they run over the beam fill.
								DrawBeamAndSupportsPost(cnv);
							}
						}
					} // SKCanvas
				} // bitmap
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "DoRebuild");
            }
        }

		/// <summary>
		/// Estimates the drawing height in model units needed above the beam (hww) and below it
		/// (hload), and returns twice the larger. Load bar heights use the same factors as
		/// DrawAllLoads: FLW × 30, live UDL × 52, dead load × 2 and RM + RLW × 15, keeping the
		/// tallest stack over all segments. Any wall or point load raises the space above to at
		/// least 170 + one gap + two tails. Returns 0 when an exception is handled.
		/// </summary>
		private float GetMaxHeight()
		{
			try
			{
				float maxheight = -1;
				float hload = 0;
				float hww = 0;
				// Defaults before loads are considered: above the beam, 10 plus one and a half
				// tails; below it, a 150-unit beam plus the support height and two gaps.
				hww = 10 + scaledBeamTail + scaledBeamTail / 2;
				hload = 150 + scaledSupportHeight + scaledSupportGap + scaledSupportGap;

				if (Context == eContext.DeadAndLiveLoads | Context == eContext.FLW | Context == eContext.RoofLoads | Context == eContext.AllLoads)
				{
					calsavikCombinedLoads combload;
					float hdead = 0;
					float hlive = 0;
					float hRM = 0;
					float hdownforce = 0;
					float maxloadheight = 0;

					calsavikAllLoads allloads=null;
					// Builds a partial load set holding only the collections this context shows,
					// so BreakUpLoads splits just those; AllLoads uses the full set.
					if (Context == eContext.FLW)
					{
						allloads = new calsavikAllLoads();
						allloads.FLWLoadUDLColl = mScreenViewModel.AllLoads.FLWLoadUDLColl;
					}
					else if (Context == eContext.DeadAndLiveLoads)
					{
						allloads = new calsavikAllLoads();
						allloads.DeadLoadUDLColl = mScreenViewModel.AllLoads.DeadLoadUDLColl;
						allloads.LiveLoadUDLColl = mScreenViewModel.AllLoads.LiveLoadUDLColl;
					}
					else if (Context == eContext.RoofLoads)
					{
						allloads = new calsavikAllLoads();
						allloads.RLWLoadUDLColl = mScreenViewModel.AllLoads.RLWLoadUDLColl;
						allloads.RMLoadUDLColl = mScreenViewModel.AllLoads.RMLoadUDLColl;
						allloads.WallLoadUDLColl = mScreenViewModel.AllLoads.WallLoadUDLColl;
					}
					else
					{
						allloads = mScreenViewModel.AllLoads;
					}
					List<calsavikCombinedLoads> breakupload = allloads.BreakUpLoads(Globals.CurrentJobElement.CurrentJob.ProjectCountry,mScreenViewModel.AllLoadsImageColl);

					for (int i = 0; i < breakupload.Count(); i++)
					{
						combload = breakupload[i];
						if ((Context == eContext.AllLoads | Context == eContext.FLW) && combload.FLW > 0)
						{
							hdownforce = (float)combload.FLW * 30;
						}
						if ((Context == eContext.AllLoads | Context == eContext.DeadAndLiveLoads | Context == eContext.LiveLoads))
						{
							calsavikCS_LiveLoad llepn;
							calsavikCS_LiveLoad.GetLiveLoadValuesFromString(combload.LiveLoadId, out llepn);

							hlive = (float)llepn.UDL * 52;
						}
						if ((Context == eContext.AllLoads | Context == eContext.DeadAndLiveLoads | Context == eContext.DeadLoads))
						{
							hdead = (float)combload.DeadLoad * 2;
						}
						if ((Context == eContext.AllLoads | Context == eContext.RoofLoads))
						{
							bool dodraw = true;
							if (combload.RLW == 0 & combload.RM == 0) { dodraw = false; }
							if (dodraw)
							{
								hRM = (float)combload.RM + (float)combload.RLW * 15;
							}
						}
						// Example: FLW 1.5, live UDL 1.5 and dead load 40 stack to 45 + 78 + 80 =
						// 203 units.
						if ((hdead + hlive + hdownforce + hRM) > maxloadheight)
						{
							maxloadheight = hdead + hlive + hdownforce + hRM;
						}

					}
					hww = 10 + maxloadheight + scaledBeamTail + scaledBeamTail / 2;
					hload = BeamHeight + scaledSupportHeight + scaledSupportGap + scaledSupportGap;
				}
				// Only whether any items exist matters here; their positions do not change the
				// required height.
				if (Context == eContext.PerpWalls | Context == eContext.FloorAreaConcentrated | Context == eContext.RoofLoads | Context == eContext.AllLoads)
				{
					List<Wall_Concentrated> lswall = new List<Wall_Concentrated>();
					Wall_Concentrated wall;
					if (Context == eContext.PerpWalls | Context == eContext.AllLoads)
					{
						foreach (calsavikPointLoad_Wall pl in mAllLoads.PointLoadWallColl)
						{
							wall = new Wall_Concentrated();
							lswall.Add(wall);
						}
					}
					if (Context == eContext.FloorAreaConcentrated | Context == eContext.AllLoads)
					{
						foreach (calsavikPointLoad_FloorConcentrated pl in mAllLoads.PointLoadFloorConcentratedColl)
						{
							wall = new Wall_Concentrated();
							lswall.Add(wall);
						}
					}
					if (Context == eContext.RoofLoads | Context == eContext.AllLoads)
					{
						foreach (calsavikPointLoad_RoofConcentrated pl in mAllLoads.PointLoadRoofConcentratedColl)
						{
							wall = new Wall_Concentrated();
							lswall.Add(wall);
						}
					}

					if (lswall.Count > 0)
					{
						if ((170 + scaledSupportGap + scaledBeamTail + scaledBeamTail) > hww)
						{
							hww = (170 + scaledSupportGap + scaledBeamTail + scaledBeamTail);
						}
					}
				}
				if (hww > hload)
				{
					maxheight = (hww) * 2;
				}
				else
				{
					maxheight = (hload) * 2;
				}

				return maxheight;
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "GetMaxHeight");
                return 0;
            }
        }

		/// <summary>
		/// Beam length in model units, read through mScreenViewModel on every access.
		/// </summary>
		private float TotalBeamLength
		{
			get
			{
				return (float)mScreenViewModel.SpanSuppColl.TotalLengthSpansAndSupports;
			}
		}

		/// <summary>
		/// Height of the tallest UDL bar in model units: dead values divided by the scale, or
		/// otherwise live UDL × 50 divided by the scale, matching DrawUDLLoads. Returns 0 for an
		/// empty collection or after a handled exception.
		/// </summary>
		private double GetMaxLoadHeight()
		{
			try
			{
				double maxheight = 00;
				double newheight = 0;
				if (Context == eContext.DeadLoads)
				{
					for (int i = 0; i < mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl.Count(); i++)
					{
						newheight = mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl[i].Value / mScale;
						if (newheight > maxheight)
						{
							maxheight = newheight;
						}
					}
				}
				else
				{
					for (int i = 0; i < mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl.Count(); i++)
					{
						newheight = mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl[i].Value.UDL * 50 / mScale;
						if (newheight > maxheight)
						{
							maxheight = newheight;
						}
					}
				}
				return maxheight;
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "GetMaxLoadHeight");
                return 0;
            }
        }

		/// <summary>
		/// Takes the depth from the section's display depth, truncated to an int (241.5 becomes
		/// 241). Without a product or section it falls back to 150 units. Called before every
		/// redraw except Rebuild(HoleModel).
		/// </summary>
		private void SetBeamHeight()
		{
			try
			{
				if (ProductAndSection != null && ProductAndSection.Section != null)
				{
					BeamHeight = (int)ProductAndSection.Section.DepthDisplay;
				}
				else
				{
					BeamHeight = 150;
				}
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "HandleException");
            }
        }


        /// <summary>
        /// Redraws with the current settings and returns the bitmap as PNG bytes, at the on-screen
        /// surface size. Returns null if no paint has created the bitmap yet or if an error was
        /// handled.
        /// </summary>
        public byte[] GetImageBytes()
		{
			try
			{
				Rebuild();
				if (saveBitmap != null)
				{
					using(var image = saveBitmap.PeekPixels())
					using (var d = image.Encode(SKEncodedImageFormat.Png, 100))
						return d.ToArray();
				}
				else 
				{ return null; }				
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "GetImageBytes");
                return null;
            }
        }

		#region "OnCanvasViewPaintSurface"

		/// <summary>
		/// Event occurs when skiasharp has to redraw itself, event changes canvas size and also in the first
	    /// instance redraws.  And depends on when the canvas is depending on content
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			// Protect ourselves against exceptions
			try
			{
				// info must be stored before DoRebuild, which sizes the drawing from it.
				info = args.Info;
				surface = args.Surface;
				SKCanvas cnv = surface.Canvas;


				// Only a size change recreates and redraws the bitmap. Other paints just copy the
				// existing bitmap, so content changes must go through a Rebuild.
				if (!mSaveSize.Width.Equals3DigitPrecision(info.Width) || !mSaveSize.Height.Equals3DigitPrecision(info.Height))
				{
					saveBitmap = new SKBitmap(info.Width,info.Height);
					DoRebuild(null,eDrawBrackets.none);
					mSaveSize.Width = info.Width;
					mSaveSize.Height = info.Height;

					if (ForceReDraw  != null)
					{
						// Raised after the redraw so listeners see the new size.
						ForceReDraw(this, new EventArgs());
					}
				}

				infoset = true;

				cnv.Clear();
				// The bitmap matches the surface size, so it is drawn at the origin without
				// scaling.
				cnv.DrawBitmap(saveBitmap, 0, 0);
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "OnCanvasViewPaintSurface");
            }
        }

		#endregion "OnCanvasViewPaintSurface"


		/// <summary>
		/// Draws the beam body from x = 0 to the total length and from beamtop down BeamHeight
		/// units. With DoFill it fills the body orange and adds a dark and a light stripe at a
		/// quarter and at three quarters of the depth; each light stripe is offset by the dark
		/// pen's width so it sits just below its dark one. The grey outline is always drawn, as
		/// four separate lines.
		/// </summary>
		private void DrawBeam(SKCanvas canvas, bool DoFill = true)
		{
			try
			{
				using (var recPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Gray })
				using (var gripBrush = new SKPaint { Style = SKPaintStyle.Fill, Color = GripFormOrange, StrokeWidth = scaledStrokeWidth*3 })
				using (var gripBrushDark = new SKPaint { Style = SKPaintStyle.Stroke, Color = GripFormOrangeDark, StrokeWidth = scaledStrokeWidth })
				using (var gripBrushLight = new SKPaint { Style = SKPaintStyle.Stroke, Color = GripFormOrangeLight, StrokeWidth = scaledStrokeWidth })

				{
					float beamHgt = BeamHeight;
					float beamLength = TotalBeamLength;

					recPaint.StrokeWidth = scaledStrokeWidth;
					SKRect rec = new SKRect(0, beamtop, beamLength, beamtop + beamHgt);
					if (DoFill)
					{ 
						canvas.DrawRect(rec, gripBrush); 
						canvas.DrawLine(new SKPoint(0, beamtop + beamHgt / 4),
								  new SKPoint(beamLength, beamtop + beamHgt / 4), gripBrushDark);
						canvas.DrawLine(new SKPoint(0, beamtop + beamHgt / 4 + gripBrushDark.StrokeWidth),
							  new SKPoint(beamLength, beamtop + beamHgt / 4 + gripBrushDark.StrokeWidth), gripBrushLight);
						canvas.DrawLine(new SKPoint(0, beamtop + beamHgt * 3 / 4),
								  new SKPoint(beamLength, beamtop + beamHgt * 3 / 4), gripBrushDark);
						canvas.DrawLine(new SKPoint(0, beamtop + beamHgt * 3 / 4 + gripBrushDark.StrokeWidth),
							  new SKPoint(beamLength, beamtop + beamHgt * 3 / 4 + gripBrushDark.StrokeWidth), gripBrushLight);
					}
					canvas.DrawLine(new SKPoint(0, beamtop), new SKPoint(beamLength, beamtop), recPaint);
					canvas.DrawLine(new SKPoint(beamLength, beamtop), new SKPoint(beamLength, beamtop + beamHgt), recPaint);
					canvas.DrawLine(new SKPoint(0, beamtop + beamHgt), new SKPoint(beamLength, beamtop + beamHgt), recPaint);
					canvas.DrawLine(new SKPoint(0, beamtop), new SKPoint(0, beamtop + beamHgt), recPaint);
				}
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "DrawBeam");
            }
        }

		/// <summary>
		/// Beam plus the end supports chosen by drwSupports; this is the path DoRebuild uses.
		/// </summary>
		private void DrawBeamAndSupportsBrackets(SKCanvas canvas, eDrawBrackets drwSupports)
		{
			DrawBeam(canvas, true);
			DrawSupportsBrackets(canvas, drwSupports);
		}

		/// <summary>
		/// Beam plus every support.
		/// </summary>
		private void DrawBeamAndSupports(SKCanvas canvas)
		{
			DrawBeam(canvas, true);
			DrawSupports(canvas);
		}

		/// <summary>
		/// Draws each support as a bracket shape hanging below the beam: a top line across the
		/// support's width, one gap under the beam, with a leg scaledSupportHeight tall at each
		/// edge. Supports are indexed 1 through SupportCount. Stroke widths are divided by the
		/// scale so lines stay 2 px on screen.
		/// </summary>
		private void DrawSupports(SKCanvas canvas)
		{
			try
			{
				using (var recPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
				using (var blueBrush = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
				using (var endCapFont = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
				using (var endCapLinePen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Black })
				using (var spanjointPen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Tan })

				{
					calsavikSpanItem item;
					float beamHgt = BeamHeight;

					recPaint.StrokeWidth = StrokeWidth / mScale;
					blueBrush.StrokeWidth = StrokeWidth * 2f / mScale;
					endCapFont.StrokeWidth = StrokeWidth * 0.75f / mScale;
					endCapLinePen.TextSize = 30f / mScale;
					endCapFont.TextSize = 30f / mScale ;
					for (int i = 1; i <= mScreenViewModel.SpanSuppColl.SupportCount; i++)
					{
						item = mScreenViewModel.SpanSuppColl.Supports[i];
						canvas.DrawLine(
							new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
							new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
						canvas.DrawLine(
							new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)),
							new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
						canvas.DrawLine(
							new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
							new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)), recPaint);
					}
				}
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "DrawSupports");
            }
        }

		/// <summary>
		/// Uses the same support shape as DrawSupports. The first support is drawn only for left or
		/// none, the last only for right or none, and interior supports always. With a single
		/// support only the first-support rule applies, so right or both leave the beam with no
		/// support drawn.
		/// </summary>
		private void DrawSupportsBrackets(SKCanvas canvas, eDrawBrackets drawingSupports)
		{
			using (var recPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (var blueBrush = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (var endCapFont = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (var endCapLinePen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Black })
			using (var spanjointPen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Tan })

			{
				calsavikSpanItem item;
				float beamHgt = BeamHeight;

				recPaint.StrokeWidth = StrokeWidth / mScale;
				blueBrush.StrokeWidth = StrokeWidth * 2f / mScale;
				endCapFont.StrokeWidth = StrokeWidth * 0.75f / mScale;
				endCapLinePen.TextSize = 30f / mScale;
				endCapFont.TextSize = 30f / mScale;

				for (int i = 1; i <= (mScreenViewModel.SpanSuppColl.SupportCount); i++)
				{
					if (i == 1)
					{
						if (drawingSupports == eDrawBrackets.left | drawingSupports == eDrawBrackets.none)
						{
							item = mScreenViewModel.SpanSuppColl.Supports[i];
							canvas.DrawLine(
								new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
								new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
							canvas.DrawLine(
								new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)),
								new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
							canvas.DrawLine(
								new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
								new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)), recPaint);
						}
					}
					else if (i == (mScreenViewModel.SpanSuppColl.SupportCount))
					{
						if (drawingSupports == eDrawBrackets.right | drawingSupports == eDrawBrackets.none)
						{
							{
								item = mScreenViewModel.SpanSuppColl.Supports[i];
								canvas.DrawLine(
									new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
									new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
								canvas.DrawLine(
									new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)),
									new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
								canvas.DrawLine(
									new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
									new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)), recPaint);
							}
						}
					}
					else
					{
						item = mScreenViewModel.SpanSuppColl.Supports[i];
						canvas.DrawLine(
							new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
							new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
						canvas.DrawLine(
							new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)),
							new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap + scaledSupportHeight)), recPaint);
						canvas.DrawLine(
							new SKPoint((float)(item.Pos.StartPos), (beamtop + beamHgt + scaledSupportGap)),
							new SKPoint((float)(item.Pos.RightPosition), (beamtop + beamHgt + scaledSupportGap)), recPaint);
					}
				}
			}
		}

		/// <summary>
		/// Fills a red five-point bracket against one end of the beam, spanning its depth. For
		/// direction 1 the points are (xPos, top), (75, top), (75, mid-depth), (150, bottom),
		/// (xPos, bottom); the x values are fixed and match the left end, where DoRebuild passes
		/// xPos = 0. For −1 the shape mirrors leftwards from xPos with a 100-unit width, at xPos −
		/// 50 and xPos − 100. Any other direction draws only the end labels.
		/// </summary>
		private void DrawBrackets(SKCanvas canvas, float xPos, int direction)
		{
			float beamHgt = BeamHeight;


			using (var bracketPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Red })
        using (var lines = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Red })
			{
				if (direction == 1)
				{
					float brktwidth = 150;
					SKPath path = new SKPath();
					SKPoint[] linetemplate = new SKPoint[5];
					linetemplate[0] = new SKPoint(xPos, beamtop);
					linetemplate[1] = new SKPoint(0.5f * brktwidth, beamtop);
					linetemplate[2] = new SKPoint(0.5f * brktwidth, beamtop + 0.5f * beamHgt);
					linetemplate[3] = new SKPoint(brktwidth, beamHgt + beamtop);
					linetemplate[4] = new SKPoint(xPos, beamHgt + beamtop);
					path.AddPoly(linetemplate, true);

					canvas.DrawPath(path, lines);
			}

				if (direction == -1)
				{
					float brktwidth = 100;
					SKPath path = new SKPath();
					SKPoint[] linetemplate = new SKPoint[5];
					linetemplate[0] = new SKPoint(xPos, beamtop);
					linetemplate[1] = new SKPoint(xPos -  0.5f * brktwidth, beamtop);
					linetemplate[2] = new SKPoint(xPos - 0.5f * brktwidth, beamtop + 0.5f * beamHgt);
					linetemplate[3] = new SKPoint(xPos - brktwidth, beamHgt + beamtop);
					linetemplate[4] = new SKPoint(xPos, beamHgt + beamtop);
					path.AddPoly(linetemplate, true);

					canvas.DrawPath(path, lines);
			}

				DrawDimensionForBrackets(canvas);
			}
		}

		/// <summary>
		/// Drops grey leaders from just below the beam down to the dimension level at both beam
		/// ends, and writes 0 and the total length vertically beside them in 15 px text.
		/// </summary>
		private void DrawDimensionForBrackets(SKCanvas canvas)
		{
			float beamHgt = BeamHeight;
			float beamLength = (float)mScreenViewModel.SpanSuppColl.TotalLengthSpansAndSupports;

			float dimensionBottom = beamtop + beamHgt + scaledSupportHeight + scaledSupportGap + scaledBeamTail;

			using (var arrowPaint = new SKPaint() { Style = SKPaintStyle.Stroke, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			using (var thickLinePen = new SKPaint { Style = SKPaintStyle.Stroke, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			using (var DimensionLinePen = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (var dimensionTextPen = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			{
				dimensionTextPen.TextSize = 15f / mScale;

				//Leaders

				SKPoint skp = new SKPoint(0, beamtop + beamHgt + scaledSupportGap);
				canvas.DrawLine(skp, new SKPoint(0, dimensionBottom), DimensionLinePen);
				skp = new SKPoint(0, beamtop + beamHgt + scaledSupportHeight + scaledSupportGap);
				DrawVerticalText(canvas, "0", dimensionTextPen, skp, true);

				skp = new SKPoint(beamLength, beamtop + beamHgt + scaledSupportGap);
				canvas.DrawLine(skp, new SKPoint(beamLength, dimensionBottom), DimensionLinePen);
				skp = new SKPoint(beamLength, beamtop + beamHgt + scaledSupportHeight + scaledSupportGap);
				DrawVerticalText(canvas, beamLength.ToString(), dimensionTextPen, skp, true);
			}
        }

		#region "DrawBeamAndSupports"


		/// <summary>
		/// Overload that draws a tan-filled beam with a black outline. Its vertical coordinates are
		/// beamtop and beamtop + depth divided by the scale, while x runs from 0 to the total
		/// length.
		/// </summary>
		private void DrawBeam(SKCanvas canvas)
		{
			using (var recPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (var blueBrush = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (var endCapFont = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (var endCapLinePen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Black })
			using (var spanjointPen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Tan })

			{
				float beamHgt = BeamHeight;
				float beamLength = TotalBeamLength;

				recPaint.StrokeWidth = StrokeWidth / mScale;
				blueBrush.StrokeWidth = StrokeWidth * 2f / mScale;
				endCapFont.StrokeWidth = StrokeWidth * 0.75f / mScale;
				endCapLinePen.TextSize = 30f / mScale;
				endCapFont.TextSize = 30f / mScale;

				SKRect rec = new SKRect(0, (float)(beamtop / mScale), (float)(beamLength), (float)((beamtop + beamHgt) / mScale));
				canvas.DrawRect(rec, spanjointPen);
				canvas.DrawLine(new SKPoint(0, beamtop / mScale), new SKPoint(beamLength, (beamtop / mScale)), recPaint);
				canvas.DrawLine(new SKPoint(beamLength, beamtop / mScale), new SKPoint((beamLength), (beamtop + beamHgt) / mScale), recPaint);
				canvas.DrawLine(new SKPoint(0, (beamtop + beamHgt) / mScale), new SKPoint(beamLength, (beamtop + beamHgt) / mScale), recPaint);
				canvas.DrawLine(new SKPoint(0, beamtop / mScale), new SKPoint(0, (beamtop + beamHgt) / mScale), recPaint);

			}
		}

		/// <summary>
		/// Draws two horizontal flange lines inside the beam, one flange depth below the top and
		/// one flange depth above the bottom. An I-beam section supplies the depth; any other
		/// section gives 0, so no lines. With no product the lines sit 35 units in unless
		/// DrawAsSolid is set. Example: a 241-unit beam with 38-unit flanges gets lines at beamtop
		/// + 38 and beamtop + 203.
		/// </summary>
		private void DrawBeamAndSupportsPost(SKCanvas canvas)
		{
			using (var recPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			{
				float beamHgt = BeamHeight;
				float beamLength = (float)mScreenViewModel.SpanSuppColl.TotalLengthSpansAndSupports;
				float flangewidth = 0;

				if (ProductAndSection != null)
				{
					if (ProductAndSection.Section is calsavikCS_IbeamSection)
					{
						flangewidth = (float)((calsavikCS_IbeamSection)ProductAndSection.Section).FlangeDepth;
					}
				}
				else if (DrawAsSolid == false)
				{ flangewidth = 35; }

				recPaint.StrokeWidth = StrokeWidth / mScale;

				if (flangewidth > 0)
				{
					canvas.DrawLine(new SKPoint(0, beamtop + flangewidth),
					new SKPoint(beamLength, beamtop + flangewidth), recPaint);
					canvas.DrawLine(new SKPoint(0, beamtop + beamHgt - flangewidth),
						  new SKPoint(beamLength, beamtop + beamHgt - flangewidth), recPaint);
				}
			}
		}

		/// <summary>
		/// Draws dimensions below the beam, in a band from one gap to one tail under the supports'
		/// lower ends. In SpansAndSupports it chains overhang and clear-span dimensions and adds an
		/// overall length above the beam. In other contexts it writes each support's edge positions
		/// vertically instead. Labels show numbers, or placeholder names when the span info is
		/// indicative.
		/// </summary>
		private void DrawDimensions(SKCanvas canvas)
		{

			using (var dimensionpen = new SKPaint { Style = SKPaintStyle.Stroke, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			using (var thickLinePen = new SKPaint { Style = SKPaintStyle.Stroke, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			using (var DimensionLinePen = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (var dimensionTextPen = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			{
				calsavikSpanItem item;
				float beamHgt = BeamHeight;
				float beamLength = (float)mScreenViewModel.SpanSuppColl.TotalLengthSpansAndSupports;

				dimensionpen.StrokeWidth = StrokeWidth / mScale;
				thickLinePen.StrokeWidth = StrokeWidth * 2f / mScale;
				DimensionLinePen.StrokeWidth = StrokeWidth * 0.75f / mScale;
				dimensionTextPen.TextSize = 15f / mScale;
				DimensionLinePen.TextSize = 30 / mScale;

				float dimensionTop = beamtop + beamHgt + scaledSupportHeight + scaledSupportGap + scaledSupportGap;
				float dimensionBottom = beamtop + beamHgt + scaledSupportHeight + scaledSupportGap + scaledBeamTail;
				// The dimension line sits two thirds of the way down the band. At scale 0.2 the
				// band runs from 25 to 250 units under the supports, so the line is at 25 +
				// 225·2/3 = 175.
				float dimensionMid = dimensionTop + (dimensionBottom - dimensionTop) * 2 / 3;
				float spaninfotop = dimensionBottom + scaledSupportGap + dimensionTextPen.TextSize;

				if (Context == eContext.SpansAndSupports)
				{
					if (mScreenViewModel.SpanSuppColl.OHA.Length > 0)
					{
						//Leaders
						canvas.DrawLine(new SKPoint(0, dimensionTop), new SKPoint(0, dimensionBottom), DimensionLinePen);
						// The left overhang runs from the beam start to the first support's left
						// edge.
						SKPoint start = new SKPoint((float)mScreenViewModel.SpanSuppColl.get_ItemSupport(1).Pos.StartPos, dimensionMid);
						SKPoint end = new SKPoint(0, dimensionMid);

						string strng;
						if (mScreenViewModel.SpanSuppColl.IsIndicitiveSpanInfo == false)
						{
							strng = (mScreenViewModel.SpanSuppColl.OHA.Length).ToString();
						}
						else
						{
							strng = "OHA";
						}
						DrawCappedDimensionLine(canvas, end, start, strng, false);
					}

					if (mScreenViewModel.SpanSuppColl.OHB.Length > 0)
					{
						//Leaders
						canvas.DrawLine(new SKPoint(beamLength, dimensionTop), new SKPoint(beamLength, dimensionBottom), DimensionLinePen);
						// The right overhang runs from the last support's right edge to the beam
						// end.
						SKPoint end = new SKPoint((float)mScreenViewModel.SpanSuppColl.get_ItemSupport(mScreenViewModel.SpanSuppColl.SupportCount).Pos.RightPosition, dimensionMid);
						SKPoint start = new SKPoint(beamLength, dimensionMid);

						string strng;
						if (mScreenViewModel.SpanSuppColl.IsIndicitiveSpanInfo == false)
						{
							strng = (mScreenViewModel.SpanSuppColl.OHB.Length).ToString();
						}
						else
						{
							strng = "OHB";
						}

						DrawCappedDimensionLine(canvas, end, start, strng, false);
					}

					calsavikSpanItem prioritem = mScreenViewModel.SpanSuppColl.get_ItemSupport(1);
					for (int i = 1; i <= mScreenViewModel.SpanSuppColl.SupportCount; i++)
					{
						item = mScreenViewModel.SpanSuppColl.get_ItemSupport(i);

						// Leaders mark every support edge, except an outer edge that meets a beam
						// end where there is no overhang.
						if ((i > 1) | ((i == 1) && mScreenViewModel.SpanSuppColl.OHA.Length > 0))
						{
							canvas.DrawLine(
								new SKPoint((float)(item.Pos.StartPos), dimensionTop),
								new SKPoint((float)(item.Pos.StartPos), dimensionBottom), DimensionLinePen);
						}
						if ((i < mScreenViewModel.SpanSuppColl.SupportCount) | ((i == mScreenViewModel.SpanSuppColl.SupportCount) && mScreenViewModel.SpanSuppColl.OHB.Length > 0))
						{
							canvas.DrawLine(
								new SKPoint((float)(item.Pos.RightPosition), dimensionTop),
								new SKPoint((float)(item.Pos.RightPosition), dimensionBottom), DimensionLinePen);
						}

						// Each clear span runs from the previous support's right edge to this
						// support's left edge and is labelled with the length of span i−1. For
						// example, edges at 90 and 3000 give a line labelled with span 1's length,
						// or L1 when the info is indicative.
						if (i > 1)
						{
							SKPoint end = new SKPoint((float)(prioritem.Pos.RightPosition), dimensionMid);
							SKPoint start = new SKPoint((float)(item.Pos.StartPos), dimensionMid);

							string strng;
							if (mScreenViewModel.SpanSuppColl.IsIndicitiveSpanInfo == false)
							{
								strng = (mScreenViewModel.SpanSuppColl.ItemSpan(i - 1).Length).ToString();
							}
							else
							{
								strng = "L" + (i - 1).ToString();
							}
							DrawCappedDimensionLine(canvas, end, start, strng, false);
						}
						prioritem = item;
					}
				}
				else
				{
					// Outside SpansAndSupports, positions are written vertically: 0 and the total
					// length at the ends when overhangs exist, and each support's StartPos left of
					// its leader and RightPosition right of it.
					if (mScreenViewModel.SpanSuppColl.OHA.Length > 0)
					{
						//Leaders
						SKPoint start;
						start = new SKPoint(0, beamtop + beamHgt + scaledSupportGap);
						canvas.DrawLine(start, new SKPoint(0, dimensionBottom), DimensionLinePen);
						start = new SKPoint(0, beamtop + beamHgt + scaledSupportHeight + scaledSupportGap);
						DrawVerticalText(canvas, "0", dimensionTextPen, start, true);
					}

					if (mScreenViewModel.SpanSuppColl.OHB.Length > 0)
					{
						//Leaders
						SKPoint start;
						start = new SKPoint(beamLength, beamtop + beamHgt + scaledSupportGap);
						canvas.DrawLine(start, new SKPoint(beamLength, dimensionBottom), DimensionLinePen);
						start = new SKPoint(beamLength, beamtop + beamHgt + scaledSupportHeight + scaledSupportGap);
						DrawVerticalText(canvas, beamLength.ToString(), dimensionTextPen, start, false);
					}

					for (int i = 1; i <= mScreenViewModel.SpanSuppColl.SupportCount; i++)
					{
						item = mScreenViewModel.SpanSuppColl.get_ItemSupport(i);

						SKPoint start = new SKPoint((float)(item.Pos.StartPos), dimensionTop);
						canvas.DrawLine(start, new SKPoint((float)(item.Pos.StartPos), dimensionBottom), DimensionLinePen);
					//Vertical supports
						DrawVerticalText(canvas, item.Pos.StartPos.ToString().Trim(), dimensionTextPen, start, false);
						start = new SKPoint((float)(item.Pos.RightPosition), dimensionTop);
						canvas.DrawLine(start, new SKPoint((float)(item.Pos.RightPosition), dimensionBottom), DimensionLinePen);
						DrawVerticalText(canvas, (item.Pos.RightPosition).ToString().Trim(), dimensionTextPen, start, true);
					}

				}

				// Stored in pixels, as the model Y times the scale.
				mBottomOfDrawing = (spaninfotop) * mScale;
				// Overall length dimension above the beam: its band runs from one gap to one tail
				// above the top edge, with the line two thirds of the way up.
				if (Context == eContext.SpansAndSupports)
				{
					dimensionTop = beamtop - scaledSupportGap;
					dimensionBottom = dimensionTop - scaledBeamTail;
					dimensionMid = dimensionTop + (dimensionBottom - dimensionTop) * 2 / 3;
					spaninfotop = dimensionMid - scaledSupportGap;

					canvas.DrawLine(new SKPoint(0, dimensionTop), new SKPoint(0, dimensionBottom), DimensionLinePen);
					canvas.DrawLine(new SKPoint(beamLength, dimensionTop), new SKPoint(beamLength, dimensionBottom), DimensionLinePen);
					SKPoint start = new SKPoint(0, dimensionMid);
					SKPoint end = new SKPoint(beamLength, dimensionMid);
					string text = "";
					if (mScreenViewModel.SpanSuppColl.IsIndicitiveSpanInfo == false)
					{
						text = beamLength.ToString();
					}
					else
					{
						text = "Length";
					}
					DrawCappedDimensionLine(canvas, start, end, text, true);
				}
			}
		}

		/// <summary>
		/// Writes text rotated −90° so it reads upward and ends at the point's Y. After rotation
		/// the glyphs rise towards −x, so RightOfPoint moves the baseline 1.5 text heights right to
		/// put the glyphs to the right of the point; otherwise half a height left puts them to its
		/// left. The second rotation undoes the first around the same point. RotationPt is a struct
		/// copy, so the caller's point is unchanged.
		/// </summary>
		private void DrawVerticalText(SKCanvas canvas, string text, SKPaint thePaint, SKPoint RotationPt, bool RightOfPoint)
		{
			SKRect textSize = new SKRect();
			thePaint.MeasureText(text, ref textSize);
			if (RightOfPoint)
			{
				RotationPt.X +=  textSize.Height * 1.5f;
				RotationPt.Y +=  textSize.Width;
			}
			else
			{
				RotationPt.X -= textSize.Height / 2;
				RotationPt.Y += textSize.Width;
			}
			canvas.RotateDegrees(-90, RotationPt.X, RotationPt.Y);
			canvas.DrawText(text, RotationPt, thePaint);
			canvas.RotateDegrees(90, RotationPt.X, RotationPt.Y);
		}


		#endregion "DrawBeamAndSupports"

		/// <summary>
		/// Writes each label's text in 12 px bold, with its baseline starting at the label bounds'
		/// location.
		/// </summary>
		protected void DrawDisplayLabels(SKCanvas canvas, List<DisplayLabel> lsLabels)
		{
			using (var endCapLinePen = new SKPaint { Style = SKPaintStyle.Fill, TextSize = (float)12 / mScale, Typeface = SKTypeface.FromFamilyName("arial",SKTypefaceStyle.Bold), Color = SKColors.Black })
			{
				foreach (DisplayLabel leaderline in lsLabels)
				{
					canvas.DrawText(leaderline.mText, leaderline.mBounds.Location, endCapLinePen);
				}
			}
		}


        #region DIMENSION BITS

        /// <summary>
        /// Draws a dimension line with a slash at each end.
        /// </summary>
        private void DrawCappedDimensionLine(SKCanvas canvas, SKPoint skp1, SKPoint skp2, string text = "", bool textaboveline = true, bool drawrightnotch = false, bool drawleftnotch = false, bool textwhite = false)
		{
			DrawCappedDimensionLine(canvas, skp1, skp2, eDimensionCaps.slash, eDimensionCaps.slash, text, textaboveline, drawrightnotch, textwhite);
		}

		/// <summary>
		/// Draws a grey line between the two points, a slash or dot at each end, and an optional 10
		/// px label centred over the midpoint. With textaboveline the baseline sits one gap above
		/// skp1's Y; otherwise it sits one text height plus a gap below, so the label clears the
		/// line either way. textwhite is for labels over dark fills. drawrightnotch adds a vertical
		/// tick, one tail tall, through each end.
		/// </summary>
		private void DrawCappedDimensionLine(SKCanvas canvas, SKPoint skp1, SKPoint skp2, eDimensionCaps Startcap, eDimensionCaps endcap, string text = "", bool textaboveline = true, bool drawrightnotch = false, bool textwhite = false)
		{
			using (SKPaint blackpaint = new SKPaint { Style = SKPaintStyle.Stroke, Typeface = SKTypeface.FromFamilyName("arial",SKTypefaceStyle.Normal), Color = SKColors.Black })
			using (SKPaint blackpaint2 = new SKPaint { Style = SKPaintStyle.Stroke, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
			using (SKPaint DimensionLinePen = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (SKPaint dimensiontextpen = new SKPaint { Style = SKPaintStyle.Fill, TextSize = (float)10 / mScale, Typeface = SKTypeface.FromFamilyName("arial") })
			{
				if (textwhite)
				{
					dimensiontextpen.Color = SKColors.White;
				}
				else
				{
					dimensiontextpen.Color = SKColors.Black;
				}
				canvas.DrawLine(skp1, skp2, DimensionLinePen);
				if (drawrightnotch)
				{
					canvas.DrawLine(new SKPoint(skp1.X, skp1.Y - scaledBeamTail / 2),
					  new SKPoint(skp1.X, skp1.Y + scaledBeamTail / 2), DimensionLinePen);
				}
				if (drawrightnotch)
				{
					canvas.DrawLine(new SKPoint(skp2.X, skp2.Y - scaledBeamTail / 2),
					  new SKPoint(skp2.X, skp2.Y + scaledBeamTail / 2), DimensionLinePen);
				}
				if (Startcap == eDimensionCaps.slash)
				{ DrawSlash(canvas, skp1, false); }
				else
				{ DrawCircle(canvas, skp1); }
				if (endcap == eDimensionCaps.slash)
				{ DrawSlash(canvas, skp2, false); }
				else
				{ DrawCircle(canvas, skp2); }
				if (!string.IsNullOrEmpty(text)) 
				{
					float offset = -scaledSupportGap;
					if (!textaboveline)
                    {
						offset = dimensiontextpen.TextSize + scaledSupportGap;
					}
					// Centred by subtracting half the measured width from the midpoint. Example: a
					// 60-unit-wide label between x = 90 and x = 3000 starts at 1545 − 30 = 1515.
					SKPoint midPt = new SKPoint((skp1.X + skp2.X) / 2f - dimensiontextpen.MeasureText(text) / 2f, skp1.Y + offset);
					canvas.DrawText(text, midPt, dimensiontextpen);
				}
			}
		}

		/// <summary>
		/// Filled grey dot with a 2 px radius.
		/// </summary>
		private void DrawCircle(SKCanvas canvas, SKPoint skp)
		{
			using (SKPaint DimensionLinePen = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			{
				canvas.DrawCircle(skp,2f/mScale, DimensionLinePen);
			}
		}

		/// <summary>
		/// Short grey tick through the point, rising to the right: it runs from half a width left
		/// and one width below to half a width right and one width above, with w = 8 px.
		/// </summary>
		private void DrawSlash(SKCanvas canvas, SKPoint skp, bool rightarrow = false)
        {
			float w = 8f / mScale;
			SKPoint topslash = new SKPoint(skp.X + (w / 2), skp.Y - w);
			SKPoint bottomslash = new SKPoint(skp.X - (w / 2), skp.Y + w);
			using (SKPaint DimensionLinePen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Gray })
			{
				DimensionLinePen.StrokeWidth = scaledDimensionStrokeWidth;
				canvas.DrawLine(topslash, bottomslash, DimensionLinePen);
			}
		}

        /// <summary>
        /// Collects the walls and point loads for the current context, adds any temporary item,
        /// sorts them by position and draws each one standing on the beam. Labels go above the
        /// items, and when drawdimensions is set a chain of dimensions runs from the beam start to
        /// each item. A point load is a 150 px vertical line with an arrowhead pointing down onto
        /// the beam; a wall is a 90-unit-wide outline with two diagonals and a line at 45 units.
        /// JoistHoles context includes walls only; DrawWebHoles uses it without dimensions.
        /// </summary>
        private void DrawConcentratedLoadsAndWalls(SKCanvas canvas, bool drawdimensions = true)
		{
			using var recPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black };
			using var bluePaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Yellow };
			using var yellowPaint = new SKPaint { Style = SKPaintStyle.Fill, StrokeWidth = 5 / mScale, Color = SKColors.Yellow };
			using var brownPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Brown };
			using var cyanPaint = new SKPaint { Style = SKPaintStyle.Fill, StrokeWidth = 5 / mScale, Color = SKColors.Teal };
			using var orangePaint = new SKPaint { Style = SKPaintStyle.Fill, StrokeWidth = 5 / mScale, Color = SKColors.DarkOrange };
			using var graytext = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial", SKTypefaceStyle.Bold), Color = SKColors.Gray};
    {
				List<Wall_Concentrated> lswall = new List<Wall_Concentrated>();
				Wall_Concentrated wall;

				if (Context == eContext.PerpWalls | Context == eContext.AllLoads | Context == eContext.JoistHoles)
				{
					foreach (calsavikPointLoad_Wall pl in mAllLoads.PointLoadWallColl)
					{
						wall = new Wall_Concentrated();
						wall.Pos = pl.Position.MidPoint;
						wall.IsConcentrated = false;
						wall.Text = pl.Text;
						wall.Paint = brownPaint;
						lswall.Add(wall);
					}
				}
				// In AllLoads, one running counter numbers the floor point loads and then the roof
				// point loads. It advances for every load, labelled or not, so floor loads with
				// text "" and "A" followed by a roof load with "" become P1, PA and P3.
				int identifier = 1;
				if (Context == eContext.FloorAreaConcentrated | Context == eContext.AllLoads)
				{
					foreach (calsavikPointLoad_FloorConcentrated pl in mAllLoads.PointLoadFloorConcentratedColl)
					{
						wall = new Wall_Concentrated();
						wall.Pos = pl.Position.MidPoint;
						wall.IsConcentrated = true;
						if (Context == eContext.AllLoads)
						{
							if (!string.IsNullOrEmpty(pl.Text))
							{
								wall.Text = "P" + pl.Text;
							}
							else
							{
								wall.Text = "P" + identifier.ToString();
							}
							identifier++;
						}
						else
						{
							wall.Text = pl.Text;
						}
						wall.Paint = cyanPaint;
						lswall.Add(wall);
					}
				}
				if (Context == eContext.RoofLoads | Context == eContext.AllLoads)
				{
					foreach (calsavikPointLoad_RoofConcentrated pl in mAllLoads.PointLoadRoofConcentratedColl)
					{
						wall = new Wall_Concentrated();
						wall.Pos = pl.Position.MidPoint;
						wall.IsConcentrated = true;
						if (Context == eContext.AllLoads)
						{
							if (!string.IsNullOrEmpty(pl.Text))
							{
								wall.Text = "P" + pl.Text;
							}
							else
							{
								wall.Text = "P" + identifier.ToString();
							}
							identifier++;
						}
						else
						{
							wall.Text = pl.Text;
						}
						wall.Paint = orangePaint;
						lswall.Add(wall);
					}
				}

				// The temporary item has no text, so it gets the yellow fallback fill. It is a
				// point load in every context except PerpWalls.
				if (mTempWallPos >= 0)
				{
					wall = new Wall_Concentrated();
					wall.Pos = mTempWallPos;
					wall.IsConcentrated = !(Context == eContext.PerpWalls);
					wall.Text = "";
					lswall.Add(wall);
				}

				if (lswall.Count > 0)
				{
					// Items rise 150 px above the beam, and the dimension band sits one gap and
					// one tail above that. At scale 0.2: wallmax is 750, and the band runs from
					// beamtop − 1025 to beamtop − 775.
					float wallmax = (float)(150f) / mScale;

					float dimensionTop = beamtop - wallmax - scaledSupportGap - scaledBeamTail;
					float dimensionBottom = dimensionTop + scaledBeamTail;
					float dimensionMid = (dimensionTop + dimensionBottom) / 2;

					float strokedimlines = (float)1 / mScale;

					Wall_Concentrated[] array = lswall.ToArray();
					// Sorting makes the dimension chain run left to right. Each dimension starts
					// where the previous item was measured, and the first starts at x = 0.
					BubbleSortWalls(array);

					SKPaint runningpaint;
					float runningposition = 0;
					float previousposition = 0;

					// 15 px label text.
					graytext.TextSize = 15 / mScale;

					// Leader at the beam start, from just above the beam up to the dimension band,
					// anchoring the first dimension.
					canvas.DrawLine(new SKPoint(0, beamtop - scaledSupportGap),
									 new SKPoint(0, dimensionTop), recPaint);

					for (int w = 0; w < array.Length; w++)
					{
						if (array[w].IsConcentrated == true)
						{
								// cellgap is in model units, not pixels: the arrowhead's sides
								// reach about 33.3 units to either side and 100 units up.
								float cellgap = 50;
							runningposition = (float)array[w].Pos;

							//get correct paint
							if (string.IsNullOrEmpty(array[w].Text))
							{ runningpaint = yellowPaint; }
							else
							{ runningpaint = array[w].Paint; }

							canvas.DrawLine(new SKPoint(runningposition, beamtop - wallmax), new SKPoint(runningposition, beamtop), runningpaint);
							canvas.DrawLine(new SKPoint(runningposition, beamtop - strokedimlines),
								new SKPoint(runningposition - cellgap * 2 / 3, beamtop - cellgap * 2), runningpaint);
							canvas.DrawLine(new SKPoint(runningposition, beamtop - strokedimlines),
								new SKPoint(runningposition + cellgap * 2 / 3, beamtop - cellgap * 2), runningpaint);
							// Labels are centred on the load and clamped so they never start left
							// of x = 0.
							if (!string.IsNullOrEmpty(array[w].Text))
							{
								string text = array[w].Text;
								SKRect size = new SKRect();
								graytext.MeasureText(text, ref size);
								float width = graytext.MeasureText(text) ;
								float left = (float)runningposition - (float)(width / 2);
								if (left < 0)
								{ left = 0; }

								SKPoint textpoint = new SKPoint(left, dimensionTop - size.Height * 1.1f);
								canvas.DrawText(text, textpoint, graytext);
							}
							if (drawdimensions)
							{
								canvas.DrawLine(new SKPoint(runningposition, dimensionTop), new SKPoint(runningposition, dimensionBottom), graytext);
								SKPoint skp1 = new SKPoint(previousposition, dimensionMid);
								SKPoint skp2 = new SKPoint(runningposition, dimensionMid);
								// Each dimension reads the distance from the previous item; loads
								// at 1200 and 2000 give 1200, then 800.
								float length = runningposition - previousposition;
								DrawCappedDimensionLine(canvas, skp1, skp2, length.ToString(), true);
							}
							previousposition = runningposition;
						}
						else
						{
							// Walls are 90 units wide and centred on Pos, but the left edge is
							// clamped to 0. A wall at Pos 30 is therefore drawn from 0 to 90 and
							// dimensioned to 45.
							if (((float)(array[w].Pos)) < 45)
							{ runningposition = 0; }
							else
							{ runningposition = (float)(array[w].Pos) - 45; }

							//get correct paint
							if (string.IsNullOrEmpty(array[w].Text))
							{ runningpaint = bluePaint; }
							else
							{ runningpaint = array[w].Paint; }

							// Short horizontal ticks at the wall outline's top corners.
							canvas.DrawLine(new SKPoint(runningposition - 10, beamtop - wallmax), new SKPoint(runningposition + 10, beamtop - wallmax), recPaint);
							canvas.DrawLine(new SKPoint(runningposition + 90 - 10, beamtop - wallmax), new SKPoint(runningposition + 90 + 10, beamtop - wallmax), recPaint);
							// The outline has a zig-zag break in its top edge between 30 and 60
							// units along, going 10 units above and below the top line.
							SKPath path = new SKPath();
							SKPoint[] linetemplate = new SKPoint[8];
							linetemplate[0] = new SKPoint(runningposition, beamtop);
							linetemplate[1] = new SKPoint(runningposition, beamtop - wallmax);
							linetemplate[2] = new SKPoint(runningposition + 30, beamtop - wallmax);
							linetemplate[3] = new SKPoint(runningposition + 30, beamtop - wallmax - 10);
							linetemplate[4] = new SKPoint(runningposition + 60, beamtop - wallmax + 10);
							linetemplate[5] = new SKPoint(runningposition + 60, beamtop - wallmax);
							linetemplate[6] = new SKPoint(runningposition + 90, beamtop - wallmax);
							linetemplate[7] = new SKPoint(runningposition + 90, beamtop);
							path.AddPoly(linetemplate, true);

							// Filled first, then outlined with the same path.
							canvas.DrawPath(path, runningpaint);
							canvas.DrawPath(path, recPaint);
							canvas.DrawLine(new SKPoint(runningposition, beamtop),
											 new SKPoint(runningposition + 90, beamtop - 45), recPaint);
							canvas.DrawLine(new SKPoint(runningposition, beamtop - 45),
											 new SKPoint(runningposition + 90, beamtop), recPaint);
							canvas.DrawLine(new SKPoint(runningposition, beamtop - 45),
											 new SKPoint(runningposition + 90, beamtop - 45), recPaint);
							if (!string.IsNullOrEmpty(array[w].Text))
							{
								string text = "Wall " + array[w].Text;
								SKRect size = new SKRect();
								graytext.MeasureText(text, ref size);

								float width = graytext.MeasureText(text);
								float left = runningposition + 45 - (float)(width / 2);
								if (left < 0)
								{
									left = 0;
								}

								SKPoint textpoint = new SKPoint(left, dimensionTop - size.Height * 1.1f);
								canvas.DrawText(text, textpoint, graytext);
							}
							if (drawdimensions)
							{
								canvas.DrawLine(new SKPoint(runningposition + 45, dimensionTop), new SKPoint(runningposition + 45, dimensionBottom), recPaint);
								SKPoint skp1 = new SKPoint(previousposition, dimensionMid);
								SKPoint skp2 = new SKPoint(runningposition + 45, dimensionMid);
								float length = runningposition + 45 - previousposition;
								DrawCappedDimensionLine(canvas, skp1, skp2, length.ToString(), true);
							}
							// The chain continues from the wall's centre.
							previousposition = runningposition + 45;
						}
					}
				}
			}

		}

		/// <summary>
		/// Sorts in place, ascending by Pos, by swapping whenever an earlier item has the larger
		/// position. For [300, 100, 200], the first pass gives [100, 300, 200] and the second [100,
		/// 200, 300]. Items with equal positions are never swapped with each other directly.
		/// </summary>
		internal static void BubbleSortWalls(Wall_Concentrated[] array)
		{
			for (int i = 0; i <= array.Length - 2; i++)
			{
				for (int j = i + 1; j <= array.Length - 1; j++)
				{
					if (array[i].Pos > array[j].Pos)
					{
						Wall_Concentrated temp = array[i];
						array[i] = array[j];
						array[j] = temp;
					}
				}
			}

		}

		/// <summary>
		/// Draws the JoistHoles view in four parts. First, red rectangles over the regions that
		/// GetConsolidatedInvalidRegions returns for the walls, only for circular-section products.
		/// Second, the walls, without dimensions. Third, each saved hole, with a position dimension
		/// above the beam measured from x = 0. Fourth, the temporary hole, with its dimension below
		/// the beam. Round holes are dimensioned to their centre and other shapes to their start
		/// position.
		/// </summary>
		private void DrawWebHoles(SKCanvas canvas)
		{
			try
			{
				using (SKPaint blackBrush = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
				using (SKPaint redBrush = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Red })
				using (SKPaint endCapFont = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
				using (SKPaint blackpaint2 = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
				using (SKPaint measurepaint = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Black })
				{
					float beamHgt = BeamHeight;

					SKRect rec;
					SKPoint skp;

					float middleX = 0;

					float dimensionTop = beamtop + beamHgt + scaledBeamTail + scaledSupportGap + scaledSupportGap;
					float dimensionBottom = beamtop + beamHgt + scaledBeamTail + scaledSupportGap + scaledSupportGap + scaledBeamTail;
					float dimensionMid = dimensionTop + (dimensionBottom - dimensionTop) * 2 / 3;
					float spaninfotop = dimensionBottom + scaledSupportGap + measurepaint.TextSize;
					
					string strng = "";
					float pos = 0f;

					measurepaint.TextSize = 30 / mScale;
					endCapFont.TextSize = 30 / mScale;
					blackpaint2.TextSize = 30 / mScale;

					blackBrush.StrokeWidth = StrokeWidth / mScale;
					endCapFont.StrokeWidth = StrokeWidth * 0.75f / mScale;
					blackpaint2.StrokeWidth = StrokeWidth * 0.75f / mScale;

					// Region shading reads ProductAndSection.Product, so that field must be set.
					List<calsavikCS_Position> lsInvalidPositions = mScreenViewModel.SpanSuppColl.GetConsolidatedInvalidRegions(mScreenViewModel.AllLoads.PointLoadWallColl);
					if (ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.circle)
					{
						foreach (calsavikCS_Position cs in lsInvalidPositions)
						{
							rec = new SKRect((float)(cs.StartPos), (beamtop), (float)(cs.RightPosition), (beamtop + beamHgt));
							canvas.DrawRect(rec, redBrush);
						}
					}

					DrawConcentratedLoadsAndWalls(canvas,false);

					// Saved holes are dimensioned above the beam: the band runs from one gap to
					// one tail above the top edge, with the line two thirds of the way up.
					dimensionTop = beamtop - scaledSupportGap;
					dimensionBottom = beamtop - scaledSupportGap - scaledBeamTail;
					dimensionMid = dimensionTop - (dimensionTop - dimensionBottom) * 2 / 3;
					mBottomOfDrawing = (beamtop + BeamHeight) * mScale;
					spaninfotop = dimensionBottom - scaledSupportGap;

					int nitem = 0;

					// Half the width of "X" is used to centre a short hole label on the hole's
					// centre.
					middleX = blackpaint2.MeasureText("X")/2f;

					foreach (HoleModel hle in mScreenViewModel.HoleItems)
					{
						nitem++;
						DrawWebHole(canvas, hle,beamHgt);
						canvas.DrawLine(new SKPoint(0, dimensionTop), new SKPoint(0, dimensionBottom), endCapFont);
						float leftvalue;
						if (hle.HoleShape == calsavikEnumHoleShape.circle)
						{
							leftvalue = (float)((hle.CentrePosition));
						}
						else
						{
							leftvalue = (float)((hle.StartPosition));
						}

						strng = (leftvalue).ToString();
						skp = new SKPoint(leftvalue, dimensionMid);

						// The first hole's dimension runs from x = 0. Later ones start just left
						// of their own position text, 1.1 text widths before the position.
						if (nitem == 1)
						{
							canvas.DrawLine(new SKPoint(0, dimensionMid), skp, endCapFont);
						}
						else
						{
							canvas.DrawLine(new SKPoint((float)(leftvalue - measurepaint.MeasureText(strng) * 1.1), dimensionMid), skp, endCapFont);
						}
						DrawArrow(canvas, skp, true);

						// Vertical leader from the dimension line down to the beam's mid-depth,
						// where holes are centred.
						canvas.DrawLine(new SKPoint(leftvalue, dimensionBottom), new SKPoint(leftvalue, beamtop + beamHgt / 2), endCapFont);


						// The position text ends exactly at the hole position, so it sits
						// right-aligned against the leader.
						skp = new SKPoint(leftvalue - measurepaint.MeasureText(strng) , (float)(spaninfotop ));
						canvas.DrawText(strng, skp, endCapFont);

						strng = hle.HoleLabel;

						skp = new SKPoint((float)hle.CentrePosition - middleX, spaninfotop - measurepaint.TextSize);
						canvas.DrawText(strng, skp, blackpaint2);
						mBottomOfDrawing = spaninfotop * mScale;
					}
					// The temporary hole uses a band below the beam, from one tail and two gaps
					// under it down one more tail. Its label goes one text height under its
					// position text.
					if (mTempHole != null)
					{
						dimensionTop = beamtop + beamHgt + scaledBeamTail + scaledSupportGap + scaledSupportGap;
						dimensionBottom = beamtop + beamHgt + scaledBeamTail + scaledSupportGap + scaledSupportGap + scaledBeamTail;
						dimensionMid = dimensionTop + (dimensionBottom - dimensionTop) * 2 / 3;
						spaninfotop = dimensionBottom + scaledSupportGap + measurepaint.TextSize;

						canvas.DrawLine(new SKPoint(0, dimensionTop), new SKPoint(0, dimensionBottom), endCapFont);
						if (mTempHole.HoleShape == calsavikEnumHoleShape.circle)
						{
							pos = (float)(mTempHole.CentrePosition);
						}
						else
						{
							pos = (float)(mTempHole.StartPosition);
						}
						skp = new SKPoint(pos, dimensionMid);
						canvas.DrawLine(new SKPoint(0, dimensionMid), skp, endCapFont);
						DrawArrow(canvas, skp, true);

						//Halfway to Bottom
						canvas.DrawLine(new SKPoint(pos, dimensionBottom), new SKPoint(pos, beamtop + beamHgt / 2), endCapFont);

						strng = pos.ToString();
						skp = new SKPoint(pos - measurepaint.MeasureText(strng), spaninfotop);
						canvas.DrawText(strng, skp, endCapFont);

						DrawWebHole(canvas, mTempHole,beamHgt);

						strng = mTempHole.HoleLabel;

						spaninfotop = spaninfotop + measurepaint.TextSize;
						skp = new SKPoint((float)((float)mTempHole.CentrePosition - middleX), spaninfotop);
						canvas.DrawText(strng, skp, blackpaint2);

						mBottomOfDrawing = spaninfotop * mScale;
					}


				}
			}
			catch (Exception ex)
			{
                Globals.HandleException(ex, "DrawWebHoles");
            }
        }

		/// <summary>
		/// Fills the hole red when Failed, green when Ok and black otherwise, then outlines it in
		/// black. Every shape is centred at mid-depth: circles use HeightDiameter as the diameter,
		/// boxes are Width by HeightDiameter around CentrePosition, and squares are HeightDiameter
		/// on each side. Other shapes draw nothing.
		/// </summary>
		private void DrawWebHole(SKCanvas canvas, HoleModel hle,float beamheight)
		{
			using (SKPaint blackpen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Black })
			using (SKPaint hole = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (SKPaint redPen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Red })
			using (SKPaint greenpen = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Green })
			{
				SKPaint p = blackpen;
				if (hle.HoleStatus == HoleModel.eHoleStatus.Failed)
				{
					p = redPen;
				}
				else if (hle.HoleStatus == HoleModel.eHoleStatus.Ok)
				{
					p = greenpen;
				}

				hole.StrokeWidth = StrokeWidth / mScale;


				SKRect rec;
				float numHeight = (float)hle.HeightDiameter;

				if (hle.HoleShape == calsavikEnumHoleShape.circle)
				{
					canvas.DrawCircle((float)hle.CentrePosition, (beamtop + beamheight / 2), numHeight / 2, p);
					canvas.DrawCircle((float)hle.CentrePosition, (beamtop + beamheight / 2), numHeight / 2, hole);
				}
				else if (hle.HoleShape == calsavikEnumHoleShape.box)
				{
					rec = new SKRect(((float)hle.CentrePosition - (float)hle.Width / 2f), ((float)beamtop + (float)beamheight / 2f - (float)numHeight / 2f), (((float)hle.CentrePosition) + (float)hle.Width / 2f), ((float)beamtop + (float)beamheight / 2f + numHeight / 2f));
					canvas.DrawRect(rec, p);
					canvas.DrawRect(rec, hole);
				}
				else if (hle.HoleShape == calsavikEnumHoleShape.square)
				{
					rec = new SKRect((float)hle.CentrePosition - numHeight / 2, beamtop + beamheight / 2 - numHeight / 2, (float)hle.CentrePosition + numHeight / 2, beamtop + beamheight / 2 + numHeight / 2);
					canvas.DrawRect(rec, p);
					canvas.DrawRect(rec, hole);
				}
			}
		}


		#region "DrawAllLoads"

		/// <summary>
		/// Draws the combined loads as stacked bars rising from 10 units above the beam, one stack
		/// per segment from BreakUpLoads, each bar labelled in 10 px white text. The bars are: FLW
		/// purple (×30, in metres), live green (UDL ×52), dead blue (×2, kg/m²) and roof slate blue
		/// (RM + RLW × 15). A second pass draws each segment's length dimension just above the
		/// tallest stack.
		/// </summary>
		private void DrawAllLoads(SKCanvas canvas)
		{
			using (SKPaint recpaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (SKPaint dkbluepaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.DarkBlue })
			using (SKPaint lgreenpaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.DarkGreen })
			using (SKPaint purplepaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Purple })
			using (SKPaint slateBluePaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.DarkSlateBlue })
			using (SKPaint endCapFont = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (SKPaint whitePaint = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.White })
			{
				recpaint.StrokeWidth = StrokeWidth / mScale;
				endCapFont.StrokeWidth = StrokeWidth * 0.75f / mScale;
				whitePaint.TextSize= 10 / mScale;
				endCapFont.TextSize = 10 / mScale;

				calsavikCombinedLoads combload;
				float loadbase = beamtop - 10;
				string strng;
				SKPoint skp;
				SKPoint skp2;
				SKRect rec;
				float hdead = 0;
				float hrm = 0;
				float hlive = 0;
				float hdownforce = 0;
				float large = 0;

				SKRect rect0 = new SKRect();
				whitePaint.MeasureText("X", ref rect0);
				// Half the height of "X" lowers each label's baseline so the text is vertically
				// centred in its bar.
				float half = rect0.Height / 2;

				calsavikAllLoads loads;

				// Same subset selection as GetMaxHeight, so the heights it estimates match what is
				// drawn here.
				if (Context == eContext.FLW)
				{
					calsavikAllLoads newload = new calsavikAllLoads();
					newload.FLWLoadUDLColl = mScreenViewModel.AllLoads.FLWLoadUDLColl;
					loads = newload;
				}
				else if (Context== eContext.DeadAndLiveLoads)
				{
					calsavikAllLoads newload = new calsavikAllLoads();
					newload.DeadLoadUDLColl = mScreenViewModel.AllLoads.DeadLoadUDLColl;
					newload.LiveLoadUDLColl = mScreenViewModel.AllLoads.LiveLoadUDLColl;
					loads = newload;
				}
				else if (Context == eContext.RoofLoads)
				{
					calsavikAllLoads newload = new calsavikAllLoads();
					newload.RLWLoadUDLColl = mScreenViewModel.AllLoads.RLWLoadUDLColl;
					newload.RMLoadUDLColl = mScreenViewModel.AllLoads.RMLoadUDLColl;
					newload.WallLoadUDLColl = mScreenViewModel.AllLoads.WallLoadUDLColl;
					loads = newload;
				}
				else
				{
					loads = mScreenViewModel.AllLoads;
				}

				List<calsavikCombinedLoads> iterate = loads.BreakUpLoads(Globals.CurrentJobElement.CurrentJob.ProjectCountry, mScreenViewModel.AllLoadsImageColl);
				for (int i = 0; i < iterate.Count(); i++)
				{
					combload = iterate[i];
					// stackedheight moves up as each bar is drawn, so the bars stack upward in the
					// order FLW, live, dead, roof.
					float stackedheight = loadbase;
					float rectstartpos = (float)(combload.Position.StartPos);
					if ((Context== eContext.AllLoads | Context == eContext.FLW) & (combload.FLW > 0))
					{
						hdownforce = (float)combload.FLW * 30;
						rec = new SKRect(rectstartpos, stackedheight - hdownforce, (float)(combload.Position.RightPosition), stackedheight);
						canvas.DrawRect(rec, purplepaint);
						// Example: FLW 1.5 draws a 45-unit bar labelled "1.50 m".
						strng = combload.FLW.ToString("####0.00") + " m";
						float ypos = stackedheight - hdownforce / 2 + half;
						skp = new SKPoint((float)((combload.Position.StartPos + combload.Position.RightPosition) / 2) - whitePaint.MeasureText(strng) / 2, ypos);
						canvas.DrawText(strng, skp, whitePaint);
						stackedheight -= hdownforce;
					}
					if ((Context == eContext.AllLoads | Context == eContext.DeadAndLiveLoads | Context == eContext.LiveLoads))
					{
						calsavikCS_LiveLoad llepn = new calsavikCS_LiveLoad(combload.LiveLoadId);
						hlive = (float)llepn.UDL * 52;
						rec = new SKRect(rectstartpos, stackedheight - hlive, (float)(combload.Position.RightPosition), stackedheight);
						if (large < hdead)
						{ large = hdead; }
						canvas.DrawRect(rec, lgreenpaint);
						strng = llepn.ToStringPretty;
						float ypos = stackedheight - hlive / 2 + half;
						skp = new SKPoint((float)((combload.Position.StartPos + combload.Position.RightPosition) / 2) - whitePaint.MeasureText(strng) / 2, ypos);
						canvas.DrawText(strng, skp, whitePaint);
						stackedheight -= hlive;
					}
					if ((Context == eContext.AllLoads | Context == eContext.DeadAndLiveLoads | Context == eContext.DeadLoads))
					{
						hdead = (float)combload.DeadLoad * 2;
						rec = new SKRect(rectstartpos, stackedheight - hdead, (float)(combload.Position.RightPosition), stackedheight);
						canvas.DrawRect(rec, dkbluepaint);
						strng = combload.DeadLoad.ToString() + " kg/m²";
						float ypos = stackedheight - hdead / 2 + half;
						skp = new SKPoint((float)((combload.Position.StartPos + combload.Position.RightPosition) / 2) - whitePaint.MeasureText(strng) / 2, ypos);
						canvas.DrawText(strng, skp, whitePaint);

						stackedheight -= hdead;
					}
					if ((Context == eContext.AllLoads | Context == eContext.RoofLoads))
					{
						var dodraw = true;
						// Segments with neither roof load get no roof bar. With RM 20 and RLW 2
						// the bar is 20 + 30 = 50 units tall.
						if (combload.RLW == 0 & combload.RM == 0) { dodraw = false; }
						if (dodraw)
						{
							hrm = (float)combload.RM + (float)combload.RLW * 15;
							rec = new SKRect(rectstartpos, stackedheight - hrm, (float)(combload.Position.RightPosition), stackedheight);
							canvas.DrawRect(rec, slateBluePaint);
							strng = "RM:" + combload.RM.ToString() + ",RLW:" + combload.RLW.ToString("####0.0");
							float ypos = stackedheight - hrm / 2 + half ;
							skp = new SKPoint((float)((combload.Position.StartPos + combload.Position.RightPosition) / 2) - whitePaint.MeasureText(strng) / 2, ypos);
							canvas.DrawText(strng, skp, whitePaint);
							stackedheight -= hrm;
						}
					}
					if (hdead + hlive + hdownforce + hrm > large)
					{ large = hdead + hlive + hdownforce + hrm; }
				}
				//after drawing bars
				float bottom = loadbase - large - scaledBeamTail;
				float dimensionMid = bottom + scaledBeamTail/2;

				for (int i = 0; i < iterate.Count(); i++)
				{
					combload = iterate[i];
					canvas.DrawLine(
						new SKPoint((float)(combload.Position.StartPos), loadbase), new SKPoint((float)(combload.Position.StartPos), bottom), endCapFont);
					canvas.DrawLine(
								new SKPoint((float)(combload.Position.RightPosition), loadbase), new SKPoint((float)(combload.Position.RightPosition), bottom), endCapFont);

					skp = new SKPoint((float)(combload.Position.StartPos), dimensionMid);
					skp2 = new SKPoint((float)combload.Position.RightPosition, dimensionMid);
					strng = (combload.Position.Length).ToString();
					DrawCappedDimensionLine(canvas,skp, skp2, strng,true);
				}
			}
		}

		/// <summary>
		/// Draws each dead or live UDL as a bar rising from 10 units above the beam, then an
		/// arrowed span line and a length label for each load above the tallest bar. Heights are
		/// pixel amounts converted to model units: dead value / scale, and live UDL × 50 / scale,
		/// so a dead value of 50 stays 50 px tall at any zoom. Leaders at both beam ends reach the
		/// dimension level.
		/// </summary>
		private void DrawUDLLoads(SKCanvas canvas)
		{
			using (SKPaint blackpen = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black })
			using (SKPaint bluepen = new SKPaint { Style = SKPaintStyle.Fill})
			using (SKPaint endCapFont = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"), Color = SKColors.Gray })
			using (SKPaint blackpaint2 = new SKPaint { Style = SKPaintStyle.Fill, Typeface = SKTypeface.FromFamilyName("arial"),Color = SKColors.Black })
			{
				SKPaint loadpaint = bluepen;
				if (Context == eContext.DeadLoads)
				{ loadpaint.Color = SKColors.DarkBlue; }
				else if (Context == eContext.LiveLoads)
				{ loadpaint.Color = SKColors.DarkGreen; }
				else
				{ loadpaint.Color = SKColors.Purple; }

				float beamLength = TotalBeamLength;

				blackpen.StrokeWidth = StrokeWidth / mScale;
				endCapFont.StrokeWidth = StrokeWidth * 0.75f / mScale;
				blackpaint2.TextSize = 30 / mScale;
				endCapFont.TextSize = 30 / mScale;

				float stackHeight = beamtop - 10;
				string strng;
				SKPoint skp;
				SKPoint skp2;

				float largeHeight = 0;
				
				SKRect rec;
				float h = 0;
				if (Context == eContext.DeadLoads)
				{
					for (int i = 0; i < mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl.Count(); i++)
					{
						calsavikDeadLoadUDL load = mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl[i];
						h = (float)(load.Value) / mScale;
						rec = new SKRect((float)(load.StartPosition), stackHeight - h, (float)(load.RightPosition), stackHeight);
						canvas.DrawRect(rec, loadpaint);
						if (load.Value > largeHeight)
						{
							largeHeight = (float)(load.Value);
						}
					}
				}
				else if (Context == eContext.LiveLoads)
				{
					for (int i = 0; i < mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl.Count(); i++)
					{
						calsavikLiveLoadUDL load = mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl[i];
						h = (float)(load.Value.UDL) * 50 / mScale;
						rec = new SKRect((float)(load.StartPosition), stackHeight - h, (float)(load.RightPosition), stackHeight);
						canvas.DrawRect(rec, loadpaint);
						if (load.Value.UDL * 50 > largeHeight)
						{ largeHeight = (float)(load.Value.UDL) * 50; }
					}
				}
				else if (Context == eContext.FLW)
				{
					for (int i = 0; i < mScreenViewModel.AllLoads.FLWLoadUDLColl.Count(); i++)
					{
						calsavikFLWLoadUDL load = mScreenViewModel.AllLoads.FLWLoadUDLColl[i];
						h = (float)(load.Value) * 20 / mScale;
						rec = new SKRect((float)(load.StartPosition), stackHeight - h, (float)(load.RightPosition), stackHeight);
						canvas.DrawRect(rec, loadpaint);
						if (load.Value * 50 > largeHeight)
						{ largeHeight = (float)(load.Value) * 20; }
					}
				}

				// largeHeight is in pixels and is converted back to model units here. At scale
				// 0.2, a tallest live UDL of 2 gives 100 px = 500 units, and the span line sits
				// half a tail above the bars.
				h = largeHeight  / mScale;
				float bottomheight = stackHeight - h - scaledBeamTail;
				float Spaninfotop = bottomheight + scaledBeamTail/2;
				float dimensionTop = bottomheight - scaledSupportGap;

				canvas.DrawLine(new SKPoint(0,stackHeight),new SKPoint(0, bottomheight), endCapFont);
				canvas.DrawLine(new SKPoint(beamLength, stackHeight), new SKPoint(beamLength, bottomheight), endCapFont);

				if (Context == eContext.DeadLoads)
				{
					for (int i = 0; i < mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl.Count(); i++)
					{
						calsavikDeadLoadUDL load = mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl[i];

						skp = new SKPoint((float)(load.StartPosition), (float)Spaninfotop);
						skp2 = new SKPoint((float)(load.RightPosition), (float)Spaninfotop);
						canvas.DrawLine(skp, skp2, endCapFont);
						// Arrows point outward at both ends: the tip is at the point, and with
						// rightarrow false the base lies to its right.
						DrawArrow(canvas, skp, false);
						DrawArrow(canvas, skp2, true);

						strng = (load.Position.Length).ToString();
						// The label is centred over the load using the width measured with the 30
						// px paint.
						skp = new SKPoint((float)(load.StartPosition) + (float)load.Position.Length / 2 - blackpaint2.MeasureText(strng)/2, dimensionTop);
						canvas.DrawText(strng, skp, endCapFont);
					}
				}
				else if (Context == eContext.LiveLoads)
				{
					for (int i = 0; i < mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl.Count(); i++)
					{
						calsavikLiveLoadUDL load = mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl[i];

						skp = new SKPoint((float)(load.StartPosition), (float)Spaninfotop);
						skp2 = new SKPoint((float)(load.RightPosition), (float)Spaninfotop);
						canvas.DrawLine(skp, skp2, endCapFont);
						DrawArrow(canvas, skp, false);
						DrawArrow(canvas, skp2, true);

						strng = (load.Position.Length).ToString();
						skp = new SKPoint((float)(load.StartPosition) + (float)load.Position.Length / 2 - blackpaint2.MeasureText(strng) / 2, dimensionTop);
						canvas.DrawText(strng, skp, endCapFont);
					}
				}
				else if (Context == eContext.FLW)
				{
					for (int i = 0; i < mScreenViewModel.AllLoads.FLWLoadUDLColl.Count(); i++)
					{
						calsavikFLWLoadUDL load = mScreenViewModel.AllLoads.FLWLoadUDLColl[i];

						skp = new SKPoint((float)(load.Position.StartPos), (float)Spaninfotop);
						skp2 = new SKPoint((float)(load.Position.RightPosition), (float)Spaninfotop);
						strng = (load.Position.Length).ToString();
						DrawCappedDimensionLine(canvas, skp, skp2, strng, true,false,false, true);
					}
				}
			}
		}

		/// <summary>
		/// Filled grey triangle with its tip at the point and its base 20 px away, about 13.3 px
		/// tall. rightarrow puts the base on the left, so the tip points right.
		/// </summary>
		private void DrawArrow(SKCanvas canvas, SKPoint skp, bool rightarrow = false)
		{
			float direction = 1;
			if (rightarrow) { direction = -1; }
			float width = 20f / mScale;

			SKPath path = new SKPath(); 
			SKPoint[] linetemplate = new SKPoint[3];
			linetemplate[0] = skp;
			linetemplate[1] = new SKPoint(skp.X + width * direction, skp.Y - width / 3);
			linetemplate[2] = new SKPoint(skp.X + width * direction, skp.Y + width / 3);
			path.AddPoly(linetemplate, true);

			using (SKPaint blackpaint2 = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Gray })
			{
				canvas.DrawPath(path, blackpaint2);
			}
        }

		/// <summary>
		/// Drawing item that DrawConcentratedLoadsAndWalls builds on each render: a wall or point
		/// load at Pos (model units), with its label and fill. Paint refers to a paint disposed
		/// when that method ends, so an item is only valid during that call.
		/// </summary>
		public class Wall_Concentrated
		{
			public string Text;
			public SKPaint Paint;
			public decimal Pos;
			public bool IsConcentrated;

		}

		/// <summary>
		/// Nine anchor positions, combining left, middle or right with top, center or bottom.
		/// </summary>
		public enum enumGraphPointAlign
		{
			LeftTop,
			LeftCenter,
			LeftBottom,

			MiddleTop,
			MiddleCenter,
			MiddleBottom,

			RightTop,
			RightCenter,
			RightBottom
		}

		#endregion "DrawAllLoads"
        #endregion DIMENSION BITS

    }
}
