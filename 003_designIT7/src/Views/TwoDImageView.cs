/*
 * Draws a horizontal beam as a rectangle with its supports beneath it into an offscreen SkiaSharp
 * bitmap, and shows that bitmap in a MAUI ContentView. Depending on Context, it adds span
 * dimensions, stacked load bars, wall and point-load markers, web holes or end brackets. The
 * public Rebuild overloads set Context, any temporary marker and the loads to use, then call
 * DoRebuild. DoRebuild works out one scale factor from the bitmap width and the total length,
 * scales and translates a canvas on the cached bitmap, and calls the draw helpers in a fixed
 * order. OnCanvasViewPaintSurface only copies the bitmap to the screen, and it creates and redraws
 * the bitmap when the surface size changes, so nothing can be drawn before the first paint.
 * GetImageBytes redraws the bitmap and returns it as PNG bytes.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using solsaFen;
using calsavikLoads = solsaFen.calsavikLoads;
using galriTia;
using solsaFen.Matrix;
using solsaFen.Parameters;

using designIT7.Models;
using designIT7.ViewModels;

namespace designIT7.Views;

/// <summary>
/// Draw helpers share their inputs through fields rather than parameters. DoRebuild sets scalex and
/// the beam geometry first, and each helper then reads scalex, BeamTop, BeamHeight, BeamSpace,
/// SupportHeight and BeamTail. A helper run outside DoRebuild would therefore use the values left
/// by the last pass.
/// </summary>
public class TwoDImageView : ContentView {
    /// <summary>
    /// Selects what DoRebuild adds to the beam and supports. SpansAndSupports adds span dimensions,
    /// and JoistHoles adds web holes under its own scale rule. DeadLoads and LiveLoads draw bars
    /// for one load type, while DeadAndLiveLoads, FLW, RoofLoads and AllLoads draw stacked bars.
    /// PerpWalls, the two area-concentrated values, RoofLoads and AllLoads add wall and point-load
    /// markers. Brackets draws end brackets instead of span dimensions.
    /// </summary>
    public enum eContext {
		SpansAndSupports=0,
		JoistHoles=1,
		DeadLoads=2,
        LiveLoads=3,
        PerpWalls=4,
		DeadAndLiveLoads=5,
		AllLoads=6,
		FLW=7,
        FloorAreaConcentrated=8,
        RoofAreaConcentrated=9,
		RoofLoads=10,
        Brackets=11
	}


	/// <summary>
	/// End mark for the full DrawCappedDimensionLine overload: slash draws a short grey diagonal
	/// tick through the end point, and circle draws a small filled grey dot.
	/// </summary>
	public enum eDimensionCaps {
		slash=0,
        circle = 1
    }

    /// <summary>
    /// Sets which end supports DrawSupportsBrackets draws: left draws the first, right the last,
    /// none both, and both draws neither; interior supports are always drawn. In the Brackets view,
    /// DoRebuild also uses this value to place the end brackets.
    /// </summary>
    public enum eDrawBrackets {
        both = 0,
        left = 1,
        right = 2,
        none = 3
    }

	/// <summary>
	/// Read all through a drawing pass. The Rebuild overloads that take a context set it before
	/// drawing, while Rebuild() and GetImageBytes draw with whatever value it already holds.
	/// </summary>
	public eContext Context { get; set; }

    /// <summary>
    /// Raised by the paint handler after it has created a bitmap for a new surface size and redrawn
    /// it; it is not raised when the size is unchanged.
    /// </summary>
    public event EventHandler ForceReDraw;
    /// <summary>
    /// Surface size from the last paint event; DoRebuild takes the bitmap width and height used for
    /// scaling and layout from it.
    /// </summary>
    private SKImageInfo info;
    /// <summary>
    /// Supplies spans, supports, loads, hole items and the screen id; several helpers read it
    /// directly instead of the per-pass fields.
    /// </summary>
    private ScreenViewModel mScreenViewModel;
    /// <summary>
    /// Span and support layout for the current pass, reassigned at the start of every DoRebuild
    /// from mAltSpanSuppColl or the view model.
    /// </summary>
    private calsavikCS_SpanSupportCollection mSpanSuppColl;
    /// <summary>
    /// When set, replaces the view model's span collection for the beam, supports, dimensions and
    /// load layout. Hole grouping and the nearest-support lookups for holes still read the view
    /// model's collection.
    /// </summary>
    public calsavikCS_SpanSupportCollection mAltSpanSuppColl;
    /// <summary>
    /// Loads read by DrawConcentratedLoadsAndWalls for walls and point loads. Most Rebuild
    /// overloads store a Clone of the view model's AllLoads here, while Rebuild(HoleModel) stores
    /// the view model's object itself.
    /// </summary>
    private calsavikLoads.calsavikAllLoads mAllLoads;
    /// <summary>
    /// Skia view set as this view's Content; its PaintSurface event runs OnCanvasViewPaintSurface.
    /// Only the constructor that takes a view model creates it.
    /// </summary>
    public SKCanvasView canvasView;
    /// <summary>
    /// Offscreen bitmap that DoRebuild draws into and the paint handler copies to the screen. It
    /// stays null until the first paint, and DoRebuild does nothing while it is null.
    /// </summary>
    private SKBitmap saveBitmap;
	/// <summary>
	/// Becomes true after the first paint; Rebuild(HoleModel) redraws only once it is set.
	/// </summary>
	private bool infoset=false;
    /// <summary>
    /// Surface from the last paint event; its canvas receives the cached bitmap.
    /// </summary>
    private SKSurface surface;
    private SKSize mSaveSize; //required to rebuild if screen orientation changes

    /// <summary>
    /// Line width in screen pixels; helpers divide it by scalex so lines keep this on-screen width
    /// after the canvas is scaled.
    /// </summary>
    private float StrokeWidth { get; set; } = 2;
    /// <summary>
    /// Pixels per model length unit, computed in DoRebuild and never above 1. Every size given in
    /// pixels is divided by it to become a canvas length.
    /// </summary>
    private float scalex;
    /// <summary>
    /// Left and right padding in model units, applied as a canvas translation so that x = 0 is the
    /// start of the beam.
    /// </summary>
    private float xMargin;
    /// <summary>
    /// Base pixel sizes. DoRebuild copies them into the working fields below at the start of each
    /// pass, so the in-place divisions by scalex never build up from one pass to the next.
    /// </summary>
    private float StartxMargin=80;
    private float StartSupportHeight=15;
    private float StartBeamHeight = 30;
    private float StartDimensionHeight = 20;
    private float StartBottomMargin = 2;
    private float StartBeamSpace = 2;
    private float StartBeamTail = 15;

    /// <summary>
    /// Working layout sizes for the current pass, converted to canvas units by dividing by scalex.
    /// In the JoistHoles view, BeamHeight is replaced by the section depth instead.
    /// </summary>
    private float SupportHeight;
    private float BeamHeight;
    private float DimensionHeight;
    private float BottomMargin;
    private float BeamSpace;
    private float BeamTail;
    private float SupportWidth;

    /// <summary>
    /// Beam geometry in canvas units. BeamTop is the y of the beam's upper edge, and BeamLength
    /// equals the total length of spans and supports, so the beam runs from x = 0 to x =
    /// BeamLength.
    /// </summary>
    private float BeamTop;
    private float BeamBottom;
    private float BeamLength;
    /// <summary>
    /// Hole previewed while editing; DrawWebHoles draws it last, with its dimension above the beam.
    /// It stays set until Rebuild(HoleModel) is called again, and passing null removes it.
    /// </summary>
    private HoleModel mTempHole;
    /// <summary>
    /// x position of a wall or point load being placed; -1 means none. Rebuild(int, eContext) sets
    /// it for a single pass only.
    /// </summary>
    private int mTempWallPos=-1;
    /// <summary>
    /// Product and section of the member being drawn. The JoistHoles view reads its section depth
    /// and cross section without a null check, so it must be assigned before that view is drawn.
    /// When it is null, DrawBeamAndSupportsPost falls back to the screen-id rule for flange lines.
    /// </summary>
    public calsavikCS_ProductAndSection ProductAndSection;
	/// <summary>
	/// Creates an empty view with no canvas and no view model; the Rebuild overloads and the paint
	/// handler rely on fields that this constructor leaves unset.
	/// </summary>
	public TwoDImageView()
    {
        
    }

    /// <summary>
    /// xmargin becomes StartxMargin, the left and right padding in model units; its default of 180
    /// replaces the field's initial 80.
    /// </summary>
    public TwoDImageView(ScreenViewModel screenviewmodel,float xmargin=180)
    {
        try
        {
            StartxMargin= xmargin;
            mScreenViewModel = screenviewmodel;


            // A zero saved size never matches a real surface, so the first paint always creates
            // the bitmap and draws it.
            mSaveSize = new SKSize(0, 0);


            this.Margin = new Thickness(0);


            // Drawing reaches the screen only through PaintSurface, and the bitmap cannot be built
            // until this handler receives the surface size.
            canvasView = new SKCanvasView();
            canvasView.PaintSurface += OnCanvasViewPaintSurface;


            Content = canvasView;
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex,"Error");
        }
    }

    /// <summary>
    /// Redraws the bitmap for the current Context with no brackets setting and no temporary wall. A
    /// preview hole still appears, because DrawWebHoles reads mTempHole directly.
    /// </summary>
    public void  Rebuild()
    {
        // & binds tighter than |, so this is true for SpansAndSupports, or for any other context
        // when the view model has loads. Both sides are always evaluated, so mScreenViewModel must
        // be set. Only the plain spans view can be drawn without loads.
        if (Context == eContext.SpansAndSupports | Context != eContext.SpansAndSupports & mScreenViewModel.AllLoads != null)
        {
            // When AllLoads is null, the previous mAllLoads stays in place for the marker drawing.
            if (mScreenViewModel.AllLoads != null) mAllLoads = mScreenViewModel.AllLoads.Clone();
            DoRebuild(null, eDrawBrackets.none);
        }
    }

    /// <summary>
    /// Draws one pass in the given context with a temporary wall or point-load marker at x =
    /// tempwallPos. The view model must have loads, since Clone is called on AllLoads without a
    /// null check.
    /// </summary>
    public void Rebuild(int tempwallPos, eContext context)
    {
        Context = context;
        mTempWallPos = tempwallPos;

        mAllLoads = mScreenViewModel.AllLoads.Clone();
        DoRebuild(null,eDrawBrackets.none);
        // Clearing the marker right after drawing keeps it out of every later pass.
        mTempWallPos = -1;
    }

    /// <summary>
    /// Previews a hole by storing it for DrawWebHoles, and redraws only if the view has been
    /// painted at least once; otherwise the stored hole appears at the next pass. Context is left
    /// unchanged.
    /// </summary>
    public void Rebuild(HoleModel TempHole)
    {
        mAllLoads = mScreenViewModel.AllLoads;
        mTempHole = TempHole; 
        if (infoset)
        {
            DoRebuild(TempHole, eDrawBrackets.none);
        }
    }


    /// <summary>
    /// Switches the view and sets which end supports are drawn. In the Brackets view the same value
    /// also decides which brackets appear.
    /// </summary>
    public void Rebuild(eContext context, eDrawBrackets drawEndSupports)
    {
        this.Context = context;
        mAllLoads = mScreenViewModel.AllLoads.Clone();
        DoRebuild(null, drawEndSupports);
    }

    /// <summary>
    /// Redraws saveBitmap from scratch. It picks the span collection, resets the layout sizes,
    /// derives scalex from the bitmap width and places the beam vertically from the bitmap height.
    /// It then scales and translates a new canvas and calls the draw helpers that Context selects,
    /// in a fixed order.
    /// </summary>
    private void DoRebuild(HoleModel TempHole,
        eDrawBrackets drwSupports = eDrawBrackets.none)
    {
        try
        {

            // Before the first paint there is no bitmap, so the pass does nothing; the paint
            // handler calls DoRebuild again once it has created one.
            if (saveBitmap != null)
            {
                
                // A new canvas on each pass starts with an identity matrix, so the Scale and
                // Translate below never pile up across passes.
                using (var canvas = new SKCanvas(saveBitmap))
                {

                    if (mAltSpanSuppColl == null)
                    {
                        mSpanSuppColl = mScreenViewModel.SpanSuppColl;
                    }
                    else
                    {
                        mSpanSuppColl = mAltSpanSuppColl;
                    }
                    // With no span collection nothing is drawn, and the bitmap keeps whatever it
                    // showed before.
                    if (mSpanSuppColl != null)
                    {
                        // The Start values are copied back first, because the code below divides
                        // the working values by scalex in place.
                        xMargin = StartxMargin;

                        SupportHeight = StartSupportHeight;
                        BeamHeight = StartBeamHeight;
                        DimensionHeight = StartDimensionHeight;
                        BottomMargin = StartBottomMargin;
                        BeamTail = StartBeamTail;
                        // Beams of 10000 units or more get one extra pixel of gap between the
                        // beam, the supports and the dimension rows.
                        if ((float)mSpanSuppColl.TotalLengthSpansAndSupports >= 10000)
                        {
                            BeamSpace = StartBeamSpace + 1;
                        }
                        else
                        {
                            BeamSpace = StartBeamSpace;
                        }


                        // The full length plus one margin on each side must fit the bitmap width.
                        // Example: a width of 1000 px, a total length of 4820 and a margin of 180
                        // give 1000 / (4820 + 360) ≈ 0.193 px per unit.
                        scalex = info.Width / ((float)mSpanSuppColl.TotalLengthSpansAndSupports + xMargin * 2);

                        // Short beams are never enlarged. At the cap of one pixel per model unit,
                        // canvas units are plain pixels.
                        if (scalex > 1)
                        {
                            scalex = 1;
                        }


                        if (Context != eContext.JoistHoles)
                        {
                            // Pixels are counted up from the bitmap bottom (bottom margin,
                            // dimension row, supports, four gaps and beam depth), and the result
                            // is turned into canvas units. Example: at a height of 300 px with
                            // sizes 2, 20, 15, 2 and 30, 300 − 2 − 20 − 15 − 8 − 30 = 225 px,
                            // which at scalex 0.193 is about 1166 units.
                            BeamTop = ((info.Height) - BottomMargin - DimensionHeight - SupportHeight
                                                      - BeamSpace * 4 - BeamHeight) / scalex;
                            // The beam depth stays 30 px on screen at any length, so outside the
                            // hole view the drawn depth does not follow the section.
                            BeamHeight = BeamHeight / scalex;
                        }
                        else
                        {
                            // The hole view caps the scale at 0.2 px per unit, so shorter members
                            // are drawn smaller than the width would allow, and it reserves twenty
                            // gaps instead of four in the height budget.
                            if (scalex > 0.2) scalex = .2f;

                            BeamTop =
                                ((info.Height - BottomMargin - DimensionHeight - SupportHeight -
                                  BeamSpace * 20 - BeamHeight) / scalex);

                            // Here the beam is drawn at its section depth in model units,
                            // truncated to a whole number, so the holes drawn in DrawWebHole stay
                            // in proportion to it.
                            BeamHeight = (int)ProductAndSection.Section.DepthDisplay;
                        }

                        // Measured like BeamTop but without the beam depth; outside the hole view
                        // it equals BeamTop + BeamHeight.
                        BeamBottom = ((info.Height - BottomMargin - DimensionHeight - SupportHeight
                                                   - BeamSpace * 4) / scalex);
                        BeamLength = (float)mSpanSuppColl.TotalLengthSpansAndSupports;
                        // From here on these sizes are canvas lengths that show on screen at the
                        // Start pixel sizes.
                        SupportHeight = SupportHeight / scalex;
                        BeamSpace = BeamSpace / scalex;
                        BeamTail = BeamTail / scalex;

                        // Scale comes before Translate, so the translation is in model units:
                        // xMargin units become xMargin × scalex pixels of left padding, which
                        // matches the margin allowed for in scalex.
                        canvas.Scale(scalex, scalex);


                        canvas.Translate(xMargin,0);

                        // Clear with no colour makes the whole bitmap transparent; every pass
                        // redraws all layers.
                        canvas.Clear();

                        // The beam and supports are painted first, so loads, holes and markers
                        // drawn later sit on top of them.
                        DrawBeamAndSupportsBrackets(canvas, drwSupports);

                        // right draws the last support and a bracket at x = 0, left draws the
                        // first support and a bracket at the far end, and none draws both end
                        // supports and both brackets. both draws no bracket.
                        if (Context == eContext.Brackets)
                        {
                            if (drwSupports == eDrawBrackets.right)
                            {
                                DrawBrackets(canvas,0,1);
                            }

                            if (drwSupports == eDrawBrackets.left)
                            {
                                DrawBrackets(canvas,BeamLength,-1);
                            }

                            if (drwSupports == eDrawBrackets.none)
                            {
                                DrawBrackets(canvas,0,1);
                                DrawBrackets(canvas,BeamLength,-1);
                            }
                            DrawDimensionForBrackets(canvas);
                        }


                        // Span dimensions and support numbers come with every view except holes
                        // and brackets, which draw their own dimension sets.
                        if (Context != eContext.JoistHoles && Context != eContext.Brackets)
                        {
                            DrawDimensions(canvas);
                        }


                        // Single-type views use the simpler bar drawing; the combined views stack
                        // several load types in each segment.
                        if ((Context == eContext.DeadLoads) | (Context == eContext.LiveLoads))
                        {
                            DrawUDLLoadsForPhone(canvas);
                        }

                        else if ((Context == eContext.DeadAndLiveLoads) | (Context == eContext.FLW) |
                                 (Context == eContext.RoofLoads))
                        {
                            DrawAllLoads(canvas);
                        }

                        else if (Context == eContext.AllLoads)
                        {
                            DrawAllLoads(canvas);
                        }

                        // The hole view adds the support numbers itself, because it skips
                        // DrawDimensions, which would otherwise supply them.
                        if (Context == eContext.JoistHoles)
                        {
                            DrawWebHoles(canvas);
                            DrawSupportLetters(canvas);
                        }

                        else if ((Context == eContext.PerpWalls) | (Context == eContext.FloorAreaConcentrated) |
                                 (Context == eContext.RoofAreaConcentrated) | (Context == eContext.RoofLoads) |
                                 (Context == eContext.AllLoads))
                        {
                            // RoofLoads and AllLoads get markers on top of their load bars;
                            // PerpWalls and the two area-concentrated views get markers with no
                            // bars.
                            DrawConcentratedLoadsAndWalls(canvas);
                        }


                        // Flange lines are drawn last, so they run across anything drawn over the
                        // beam, such as web holes.
                        DrawBeamAndSupportsPost(canvas);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex,"DoRebuild");
        }
    }


    


    /// <summary>
    /// Draws two grey lines inside the beam for the top and bottom flanges. For an I-beam section,
    /// the flange takes the FlangeDepth / DepthDisplay share of the drawn depth: 45 / 240 of a
    /// 155-unit beam is about 29 units, or the same share of 30 units when scalex is 1. With no
    /// section, a screen whose id contains FLOORJOIST uses a seventh of the depth (4 units at scale
    /// 1), and any other case draws no lines.
    /// </summary>
    private void DrawBeamAndSupportsPost(SKCanvas canvas)
    {
        using (var paintBeam = new SKPaint())
        {
            paintBeam.Style = SKPaintStyle.Stroke;
            paintBeam.Color = SKColors.Black;
        
            using (var paintFlange = new SKPaint())
            {
                paintFlange.Style = SKPaintStyle.Stroke;
                paintFlange.Color = SKColors.Gray;
                
                var beamh = BeamHeight;

                var totallen = (float)mSpanSuppColl.TotalLengthSpansAndSupports;

                float flangeh = 0;


                if (ProductAndSection != null)
                {
                    if (ProductAndSection.Section is calsavikCS_IbeamSection)
                    {
                        flangeh = (int)((calsavikCS_IbeamSection)ProductAndSection.Section).FlangeDepth;
                        var ratio = ((calsavikCS_IbeamSection)ProductAndSection.Section).FlangeDepth /
                                    ((calsavikCS_IbeamSection)ProductAndSection.Section).DepthDisplay;

                        if (scalex >= 1)
                        {
                            flangeh = 30 * ratio;
                        }
                        else
                        {
                            flangeh = beamh * ratio;
                        }
                    }
                }
                else
                {
                    if (mScreenViewModel.ScreenObj.ScreenID.ToString().Contains("FLOORJOIST"))
                    {
                        if (scalex >= 1)
                        {
                            flangeh = 4;
                        }
                        else
                        {
                            flangeh = beamh / 7;
                        }
                    }
                }

                paintBeam.StrokeWidth = (StrokeWidth) / scalex;

                if (flangeh > 0)
                {
                    canvas.DrawLine(new SKPoint(0, BeamTop + flangeh), new SKPoint(totallen, BeamTop + flangeh),
                        paintFlange);
                    canvas.DrawLine(new SKPoint(0, BeamTop + beamh - flangeh),
                        new SKPoint(totallen, BeamTop + beamh - flangeh),
                        paintFlange);
                }
            }
        }
    }

    /// <summary>
    /// Used for Combined Loads
    /// </summary>
    /// <param name="canvas"></param>
    private void DrawAllLoads(SKCanvas canvas)
    {
        // Draws the combined load view. For each load segment it stacks coloured bars upward from
        // just above the beam: floor width nearest the beam, then live, dead and roof, each
        // labelled with its value. It then draws boundary lines above the tallest stack and a
        // dimension for each segment's length. Loads come from the view model, not from mAllLoads.
        using (var paintBeam = new SKPaint())
        {
            paintBeam.Style = SKPaintStyle.Stroke;
            paintBeam.Color = SKColors.Black;
        
            using (var paintDarkBlue = new SKPaint())
            {
                paintDarkBlue.Style = SKPaintStyle.Fill;
                paintDarkBlue.Color = SKColors.DarkBlue;

                using (var paintDarkGreen = new SKPaint())
                {
                    paintDarkGreen.Style = SKPaintStyle.Fill;
                    paintDarkGreen.Color = SKColors.DarkGreen;

                    using (var paintDarkViolet = new SKPaint())
                    {
                        paintDarkViolet.Style = SKPaintStyle.Fill;
                        paintDarkViolet.Color = SKColors.Purple;

                        using (var paintDarkBlueViolet = new SKPaint())
                        {
                            paintDarkBlueViolet.Style = SKPaintStyle.Fill;
                            paintDarkBlueViolet.Color = SKColors.DarkSlateBlue;

                            using (var paintBlack = new SKPaint())
                            {
                                paintBlack.Style = SKPaintStyle.Fill;
                                paintBlack.Typeface = SKTypeface.FromFamilyName("arial");
                                paintBlack.Color = SKColors.Gray;

                                using (var paintWhite = new SKPaint())
                                {
                                    paintWhite.Style = SKPaintStyle.Fill;
                                    paintWhite.Typeface = SKTypeface.FromFamilyName("arial");
                                    paintWhite.Color = SKColors.White;


                                    // Stroke and text sizes are divided by scalex so they keep a
                                    // fixed on-screen size at any scale.
                                    paintBeam.StrokeWidth = (StrokeWidth) / scalex;
                                    paintBlack.StrokeWidth = ((StrokeWidth * 0.75f) / scalex);
                                    paintWhite.TextSize = 9f / scalex;
                                    paintBlack.TextSize = 9f / scalex;

                                    // Bars start one pixel above the beam top.
                                    var startpos = BeamTop - 1 / scalex;


                                    calsavikCombinedLoads item;
                                    float height = 0;
                                    float deadloadheight = 0;
                                    float liveloadheight = 0;
                                    float flwheight = 0;
                                    float roofloadheight = 0;
                                    float extraheight = 0;


                                    SKRect fontsizerect = new SKRect();
                                    
                                    // fontheight is half the height of a capital X at the label
                                    // size. Adding it to a bar's mid-height sets a text baseline
                                    // that centres the label vertically in the bar.
                                    paintWhite.MeasureText("X", ref fontsizerect);
                                    var fontheight = fontsizerect.Height / 2;


                                    float lineThickness;
                                    // One pixel in canvas units. Bar heights below are value ×
                                    // factor × lineThickness, so a bar's on-screen height depends
                                    // only on its load value, not on the beam length.
                                    if (scalex < 1)
                                    {
                                        lineThickness = (float)(1 / scalex);
                                    }
                                    else
                                    {
                                        lineThickness = 1;
                                    }


                                    // Each combined context draws only its own load types. A fresh
                                    // calsavikAllLoads is filled with just the matching collections,
                                    // and all other collections are left empty.
                                    calsavikLoads.calsavikAllLoads theloads = null;
                                    if (Context == eContext.FLW)
                                    {
                                        theloads = new calsavikLoads.calsavikAllLoads();
                                        theloads.FLWLoadUDLColl = this.mScreenViewModel.AllLoads.FLWLoadUDLColl;
                                    }
                                    else if (Context == eContext.DeadAndLiveLoads)
                                    {
                                        theloads = new calsavikLoads.calsavikAllLoads();
                                        theloads.DeadLoadUDLColl = this.mScreenViewModel.AllLoads.DeadLoadUDLColl;
                                        theloads.LiveLoadUDLColl = this.mScreenViewModel.AllLoads.LiveLoadUDLColl;
                                    }
                                    else if (Context == eContext.RoofLoads)
                                    {
                                        theloads = new calsavikLoads.calsavikAllLoads();
                                        theloads.RLWLoadUDLColl = this.mScreenViewModel.AllLoads.RLWLoadUDLColl;
                                        theloads.RMLoadUDLColl = this.mScreenViewModel.AllLoads.RMLoadUDLColl;
                                        theloads.WallLoadUDLColl = this.mScreenViewModel.AllLoads.WallLoadUDLColl;
                                    }
                                    else
                                    {
                                        theloads = mScreenViewModel.AllLoads;
                                    }


                                    // BreakUpLoads returns the segments that both loops below walk
                                    // through. Each segment carries a Position span plus the FLW,
                                    // live-load id, dead load, RM and RLW values that set the bar
                                    // sizes. The result depends on the job's project country and
                                    // the view model's image load collection.
                                    var breakuploads =
                                        theloads.BreakUpLoads(
                                            Globals.CurrentJobElement.CurrentJob.ProjectCountry,
                                            this.mScreenViewModel.AllLoadsImageColl);

                                    SKPoint pt1, pt2;
                                    string caption;

                                    var ph = BeamTail;

                                    // For each segment, height starts at the bar base and is
                                    // reduced by each bar drawn, so the bars of one segment stack
                                    // without overlapping.
                                    for (var ii = 0; ii < breakuploads.Count(); ii++)
                                    {
                                        item = breakuploads[ii];

                                        height = startpos; //Start draw at top


                                        // FLW bars are FLW × 20 px tall. Example: an FLW of 0.6
                                        // gives a 12 px bar captioned "0.60 m", since the format
                                        // always shows two decimals.
                                        if (((Context == eContext.AllLoads) | (Context == eContext.FLW)) &
                                            (item.FLW > 0))
                                        {
                                            //Draws FLW
                                            flwheight = ((float)item.FLW) * 20 * lineThickness;


                                            var rect = new SKRect((float)item.Position.StartPos, height - flwheight,
                                                (float)item.Position.RightPosition, height);

                                            canvas.DrawRect(rect, paintDarkViolet);


                                            caption = (item.FLW).ToString("####0.00") + " m";
                                            // The caption is centred vertically using fontheight
                                            // and horizontally by subtracting half its measured
                                            // width from the segment's midpoint.
                                            float textposy = height - flwheight / 2 + fontheight;
                                            pt1 = new SKPoint(
                                                (float)(item.Position.StartPos + item.Position.RightPosition) / 2 -
                                                paintWhite.MeasureText(caption) / 2,
                                                textposy);

                                            canvas.DrawText(caption, pt1, paintWhite);

                                            height = height - flwheight;
                                        }

                                        // The live value comes from a calsavikCS_LiveLoad built
                                        // from the segment's LiveLoadId, and its ToStringPretty
                                        // text is the caption. Bars are UDL × 8 px tall; a UDL of
                                        // 1.5 gives 12 px.
                                        if ((Context == eContext.AllLoads) | (Context == eContext.DeadAndLiveLoads) |
                                            (Context == eContext.LiveLoads))
                                        {
                                            //Draws Live Load
                                            var lload = new calsavikCS_LiveLoad(item.LiveLoadId);
                                            liveloadheight = ((float)(lload.UDL)) * lineThickness*8;


                                            var rect = new SKRect((float)item.Position.StartPos, height - liveloadheight,
                                                (float)item.Position.RightPosition, height);

                                            if (deadloadheight > extraheight)
                                            {
                                                extraheight = deadloadheight;
                                            }

                                            canvas.DrawRect(rect, paintDarkGreen);

                                            caption = lload.ToStringPretty;
                                            float textposy = height - liveloadheight / 2 + fontheight;
                                            pt1 = new SKPoint(
                                                (float)(item.Position.StartPos + item.Position.RightPosition) / 2 -
                                                paintWhite.MeasureText(caption) / 2,
                                                textposy);

                                            canvas.DrawText(caption, pt1, paintWhite);

                                            height = height - liveloadheight;
                                        }

                                        if ((Context == eContext.AllLoads) | (Context == eContext.DeadAndLiveLoads) |
                                            (Context == eContext.DeadLoads))
                                        {
                                            //Draws Dead Load
                                            deadloadheight = ((float)(item.DeadLoad)) / 3 * lineThickness;


                                            // Dead bars are a third of the value in pixels: a dead
                                            // load of 150 gives a 50 px bar captioned "150 kg/m²".
                                            var rect = new SKRect((float)item.Position.StartPos, height - deadloadheight,
                                                (float)item.Position.RightPosition, height);

                                            canvas.DrawRect(rect, paintDarkBlue);

                                            caption = (item.DeadLoad).ToString() + " kg/m²";
                                            float textposy = height - deadloadheight / 2 + fontheight;
                                            pt1 = new SKPoint(
                                                (float)(item.Position.StartPos + item.Position.RightPosition) / 2 -
                                                paintWhite.MeasureText(caption) / 2,
                                                textposy);

                                            canvas.DrawText(caption, pt1, paintWhite);

                                            height = height - deadloadheight;
                                        }


                                        if ((Context == eContext.AllLoads) | (Context == eContext.RoofLoads))
                                        {
                                            bool drawit = true;
                                            // Roof bars need both RM and RLW; a segment with
                                            // either one at zero gets no roof bar.
                                            if ((item.RLW == 0) | (item.RM == 0))
                                            {
                                                drawit = false;
                                            }

                                            if (drawit)
                                            {
                                                //Draws Roof Load
                                                roofloadheight = (((float)item.RM + ((float)item.RLW * 5)) / 4) *
                                                            lineThickness;


                                                // Roof height is (RM + 5 × RLW) / 4 px. Example: RM
                                                // 20 and RLW 4 give (20 + 20) / 4 = 10 px.
                                                var rect = new SKRect((float)item.Position.StartPos, height - roofloadheight,
                                                    (float)item.Position.RightPosition, height);

                                                canvas.DrawRect(rect, paintDarkBlueViolet);

                                                caption = "RM:" + (item.RM).ToString() + ",RLW:" +
                                                          (item.RLW).ToString("####0.0");
                                                float textposy = height - roofloadheight / 2 + fontheight;
                                                pt1 = new SKPoint(
                                                    (float)(item.Position.StartPos + item.Position.RightPosition) / 2 -
                                                    paintWhite.MeasureText(caption) / 2,
                                                    textposy);

                                                canvas.DrawText(caption, pt1, paintWhite);

                                                height = height - roofloadheight;
                                            }
                                        }

                                        // extraheight keeps the tallest stack across all segments,
                                        // so the boundary lines and the dimension row clear every
                                        // bar.
                                        if ((deadloadheight + liveloadheight + flwheight + roofloadheight) > extraheight)
                                        {
                                            extraheight = deadloadheight + liveloadheight + flwheight + roofloadheight;
                                        }
                                    }

                                    //Draw Lines Marked Left And Right Beam

                                    var beamtop = (startpos) - (extraheight + ph);

                                    // Boundary lines rise from the bar base to BeamTail above the
                                    // tallest stack, and the segment dimensions sit halfway up
                                    // that last stretch.
                                    var textplace = beamtop + ph / 2;


                                    for (var ii = 0; ii < breakuploads.Count(); ii++)
                                    {
                                        item = breakuploads[ii];


                                        canvas.DrawLine(new SKPoint((float)item.Position.StartPos, startpos),
                                            new SKPoint((float)item.Position.StartPos, beamtop), paintBlack);
                                        canvas.DrawLine(new SKPoint((float)item.Position.RightPosition, startpos),
                                            new SKPoint((float)item.Position.RightPosition, beamtop), paintBlack);

                                        pt1 = new SKPoint((float)item.Position.StartPos, textplace);
                                        pt2 = new SKPoint((float)item.Position.RightPosition, textplace);

                                        caption = (item.Position.Length).ToString();

                                        // Each segment gets its own dimension from its start to
                                        // its right edge, captioned with its length.
                                        DrawCappedDimensionLine(canvas, pt1, pt2, caption, true, false, false);
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
    }



    /// <summary>
    /// The beam outline comes first, then the supports that the brackets setting allows.
    /// </summary>
    private void DrawBeamAndSupportsBrackets(SKCanvas canvas, eDrawBrackets drwSupports)
    {
        DrawBeam(canvas);
        DrawSupportsBrackets(canvas,drwSupports);
    }

    /// <summary>
    /// Draw Beam, ie just the simple beam with no dimensions
    /// </summary>
    /// <param name="canvas"></param>
    private void DrawBeam(SKCanvas canvas)
    {
        // Draws the beam as a tan rectangle from x = 0 to BeamLength with a black outline. Its
        // depth is BeamHeight, which is either a fixed 30 px or the section depth in the hole
        // view.
        using (var paintBeam = new SKPaint())
        {
            paintBeam.Style = SKPaintStyle.Stroke;
            paintBeam.Color = SKColors.Black;
            using (var paintBackground = new SKPaint())
            {
                paintBackground.Style = SKPaintStyle.Stroke;
                paintBackground.Color = SKColors.Black;

                using (var paintTextRegular = new SKPaint())
                {
                    paintTextRegular.Style = SKPaintStyle.Fill;
                    paintTextRegular.Typeface = SKTypeface.FromFamilyName("arial");
                    paintTextRegular.Color = SKColors.Gray;


                    using (var paintBlack = new SKPaint())
                    {
                        paintBlack.Style = SKPaintStyle.Fill;
                        paintBlack.Color = SKColors.Black;

                        using (var paintBrown = new SKPaint())
                        {
                            paintBrown.Style = SKPaintStyle.Fill;
                            paintBrown.Color = SKColors.Tan;

                            var rect = new SKRect(0, BeamTop, BeamLength, BeamTop + BeamHeight);
                            canvas.DrawRect(rect, paintBrown);

                            canvas.DrawLine(new SKPoint(0, BeamTop), new SKPoint(BeamLength, BeamTop), paintBeam);
                            canvas.DrawLine(new SKPoint(BeamLength, BeamTop),
                                new SKPoint(BeamLength, BeamTop + BeamHeight), paintBeam);
                            canvas.DrawLine(new SKPoint(0, BeamTop + BeamHeight),
                                new SKPoint(BeamLength, BeamTop + BeamHeight),
                                paintBeam);
                            canvas.DrawLine(new SKPoint(0, BeamTop), new SKPoint(0, BeamTop + BeamHeight), paintBeam);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draw Supports, ie just the simple support with no dimensions
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="drawingSupports"></param>
    
    private void DrawSupportsBrackets(SKCanvas canvas, eDrawBrackets drawingSupports)
    {
        // Draws each support as a bracket shaped like Π, hanging BeamSpace below the beam: a bar
        // across the top spanning the support's Pos from its start to its right edge, and two legs
        // SupportHeight long. Supports are indexed from 1 to SupportCount.
        using (var paintSupport = new SKPaint())
        {
            paintSupport.Style = SKPaintStyle.Stroke;
            paintSupport.Color = SKColors.Red;


            using (var supporttext = new SKPaint())
            {
                supporttext.Style = SKPaintStyle.Fill;
                supporttext.Color = SKColors.Red;

                using (var paintLabelStroke = new SKPaint())
                {
                    paintLabelStroke.Style = SKPaintStyle.Stroke;
                    paintLabelStroke.Color = SKColors.Black;
                    // Lines are 3 px wide, and each leg is set 1.5 px in from its edge, half the
                    // stroke width, so the leg's outer edge lines up with the support edge.
                    paintLabelStroke.StrokeWidth = (3f / scalex);

                    for
                        (var ii = 1; ii <= mSpanSuppColl.SupportCount; ii++)
                    {
                        // The first and last supports are drawn only when drawingSupports allows
                        // them. With a single support only the first-support rule applies, because
                        // ii == 1 is tested first.
                        if (ii == 1)
                        {
                            if ((drawingSupports == eDrawBrackets.left | drawingSupports == eDrawBrackets.none))
                            {
                                var supp = mSpanSuppColl.Supports[ii];

                                canvas.DrawLine(
                                    new SKPoint((float)supp.Pos.StartPos + (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace),
                                    new SKPoint((float)supp.Pos.StartPos + (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace +
                                        SupportHeight), paintLabelStroke);

                                canvas.DrawLine(
                                    new SKPoint((float)supp.Pos.RightPosition - (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace),
                                    new SKPoint((float)supp.Pos.RightPosition - (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace + SupportHeight), paintLabelStroke);

                                canvas.DrawLine(new SKPoint((float)supp.Pos.StartPos, BeamTop + BeamHeight + BeamSpace),
                                    new SKPoint((float)supp.Pos.RightPosition, BeamTop + BeamHeight + BeamSpace),
                                    paintLabelStroke);
                            }
                        }
                        else if (ii == mSpanSuppColl.SupportCount)
                        {
                            if ((drawingSupports == eDrawBrackets.right | drawingSupports == eDrawBrackets.none))
                            {
                                var supp = mSpanSuppColl.Supports[ii];

                                canvas.DrawLine(
                                    new SKPoint((float)supp.Pos.StartPos + (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace),
                                    new SKPoint((float)supp.Pos.StartPos + (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace +
                                        SupportHeight), paintLabelStroke);

                                canvas.DrawLine(
                                    new SKPoint((float)supp.Pos.RightPosition - (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace),
                                    new SKPoint((float)supp.Pos.RightPosition - (1.5f / scalex),
                                        BeamTop + BeamHeight + BeamSpace + SupportHeight), paintLabelStroke);

                                canvas.DrawLine(new SKPoint((float)supp.Pos.StartPos, BeamTop + BeamHeight + BeamSpace),
                                    new SKPoint((float)supp.Pos.RightPosition, BeamTop + BeamHeight + BeamSpace),
                                    paintLabelStroke);
                            }
                        }
                        else
                        {
                            var supp = mSpanSuppColl.Supports[ii];

                            canvas.DrawLine(
                                new SKPoint((float)supp.Pos.StartPos + (1.5f / scalex),
                                    BeamTop + BeamHeight + BeamSpace),
                                new SKPoint((float)supp.Pos.StartPos + (1.5f / scalex), BeamTop + BeamHeight + BeamSpace +
                                                                                        SupportHeight),
                                paintLabelStroke);

                            canvas.DrawLine(
                                new SKPoint((float)supp.Pos.RightPosition - (1.5f / scalex),
                                    BeamTop + BeamHeight + BeamSpace),
                                new SKPoint((float)supp.Pos.RightPosition - (1.5f / scalex),
                                    BeamTop + BeamHeight + BeamSpace + SupportHeight), paintLabelStroke);

                            canvas.DrawLine(new SKPoint((float)supp.Pos.StartPos, BeamTop + BeamHeight + BeamSpace),
                                new SKPoint((float)supp.Pos.RightPosition, BeamTop + BeamHeight + BeamSpace),
                                paintLabelStroke);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Draws dimensions for the beam. In the spans view it chains overhang A, each clear span
    /// between supports and overhang B below the beam, then the overall length above it. In the
    /// other views it writes the start and end x of every support as upward text. It finishes by
    /// numbering the supports.
    /// </summary>
    private void DrawDimensions(SKCanvas canvas)
    {
        using (var paintLabel = new SKPaint())
        {
            paintLabel.Style = SKPaintStyle.Stroke;
            paintLabel.Typeface = SKTypeface.FromFamilyName("arial");
            paintLabel.Color = SKColors.Black;
            paintLabel.StrokeWidth = (1f / scalex);


            using (var paintLabelBold = new SKPaint())
            {
                paintLabelBold.Style = SKPaintStyle.Stroke;
                paintLabelBold.Typeface = SKTypeface.FromFamilyName("arial");
                paintLabelBold.Color = SKColors.Black;
                paintLabelBold.StrokeWidth = (2f / scalex);


                using (var paintLabelStroke = new SKPaint())
                {
                    paintLabelStroke.Style = SKPaintStyle.Stroke;
                    paintLabelStroke.Typeface = SKTypeface.FromFamilyName("arial");
                    paintLabelStroke.Color = SKColors.Gray;
                    paintLabelStroke.StrokeWidth = (1f / scalex);


                    using (var textpaint = new SKPaint())
                    {
                        textpaint.Style = SKPaintStyle.Fill;
                        textpaint.Typeface = SKTypeface.FromFamilyName("arial");
                        textpaint.Color = SKColors.Black;
                        textpaint.StrokeWidth = (1f / scalex);

                        calsavikSpanItem supp;


                        var beamh = BeamHeight;
                        var totallen = (float)mSpanSuppColl.TotalLengthSpansAndSupports;


                        paintLabel.StrokeWidth = (StrokeWidth) / scalex;
                        paintLabelBold.StrokeWidth = (StrokeWidth * 2) / scalex;
                        paintLabelStroke.StrokeWidth = ((StrokeWidth * 0.75f) / scalex);
                        textpaint.TextSize = 12f / scalex;
                        paintLabelStroke.TextSize = 30f / scalex;

                        // Extension lines run from two gaps below the supports down to BeamTail
                        // below them, and the dimension lines sit two-thirds of the way down.
                        // Example at scale 1 with a gap of 2 and a tail of 15: lines run from 4 to
                        // 17 px below the supports, with dimensions at about 12.7 px.
                        var StartDimd = (BeamTop + beamh + SupportHeight + BeamSpace + BeamSpace);

                        var EndDimdTail = (BeamTop + beamh + SupportHeight + BeamSpace + BeamTail);
                        var beamspaceup = (StartDimd + (EndDimdTail - StartDimd)*2/3);


                        SKPoint pt1, pt2;
                        string caption;

                        if (Context == eContext.SpansAndSupports)
                        {
                            // Overhang A runs from the beam start to the first support's start.
                            // When IsIndicitiveSpanInfo is set, the placeholder captions OH1, OH2,
                            // L1… and Length replace the numbers.
                            if (mSpanSuppColl.OHA.Length > 0)
                            {
                                canvas.DrawLine(new SKPoint(0, StartDimd), new SKPoint(0, EndDimdTail),
                                    paintLabelStroke);
                                pt1 = new SKPoint((float)mSpanSuppColl.ItemSupport(1).Pos.StartPos, beamspaceup);

                                if (!mSpanSuppColl.IsIndicitiveSpanInfo)
                                {
                                    caption = mSpanSuppColl.OHA.Length.ToString();
                                }
                                else
                                {
                                    caption = "OH1";
                                }

                                DrawCappedDimensionLine(canvas, new SKPoint(0, beamspaceup), pt1,
                                    caption, false, false, false);
                            }

                            // Overhang B runs from the last support's right edge to the beam end.
                            if (mSpanSuppColl.OHB.Length > 0)
                            {
                                canvas.DrawLine(new SKPoint(totallen, StartDimd),
                                    new SKPoint(totallen, EndDimdTail),
                                    paintLabelStroke);
                                pt2 = new SKPoint(
                                    (float)mSpanSuppColl.ItemSupport(mSpanSuppColl.SupportCount).Pos.RightPosition,
                                    beamspaceup);


                                if (!mSpanSuppColl.IsIndicitiveSpanInfo)
                                {
                                    caption = mSpanSuppColl.OHB.Length.ToString();
                                }
                                else
                                {
                                    caption = "OH2";
                                }


                                DrawCappedDimensionLine(canvas, pt2, new SKPoint(BeamLength, beamspaceup),
                                    caption, false, false, false);
                            }

                            // itm trails the loop by one support, so each span is measured from
                            // the previous support's right edge to the current support's start,
                            // which is the clear span.
                            var itm = mSpanSuppColl.ItemSupport(1);

                            for (var ii = 1; ii <= mSpanSuppColl.SupportCount; ii++)
                            {
                                supp = mSpanSuppColl.ItemSupport(ii);

                                // An end support's outer edge gets an extension line only when an
                                // overhang lies beyond it.
                                if (((ii > 1) | ((ii == 1) & (mSpanSuppColl.OHA.Length > 0))))
                                {
                                    canvas.DrawLine(new SKPoint((float)supp.Pos.StartPos, StartDimd),
                                        new SKPoint((float)supp.Pos.StartPos, EndDimdTail), paintLabelStroke);
                                }

                                if (((ii < mSpanSuppColl.SupportCount) |
                                     ((ii == mSpanSuppColl.SupportCount) & (mSpanSuppColl.OHB.Length > 0))))
                                {
                                    canvas.DrawLine(new SKPoint((float)supp.Pos.RightPosition, StartDimd),
                                        new SKPoint((float)supp.Pos.RightPosition, EndDimdTail), paintLabelStroke);
                                }

                                if (ii > 1)
                                {
                                    pt1 = new SKPoint((float)itm.Pos.RightPosition, beamspaceup);
                                    pt2 = new SKPoint((float)supp.Pos.StartPos, beamspaceup);
                                    if (!mSpanSuppColl.IsIndicitiveSpanInfo)
                                    {
                                        // The caption is the length of span ii − 1, the one drawn
                                        // between this support and the previous one.
                                        caption = mSpanSuppColl.ItemSpan(ii - 1).Length.ToString();
                                    }
                                    else
                                    {
                                        caption = "L" + (ii - 1).ToString();
                                    }


                                    DrawCappedDimensionLine(canvas, pt1, pt2,
                                        caption, false, false, false);
                                }

                                itm = supp;
                            }
                        }
                        else
                        {
                            // Outside the spans view, the beam ends are labelled 0 and the total
                            // length, but only at ends that have an overhang. Each support's start
                            // x is written upward to the left of its line, and its right x to the
                            // right.
                            if (mSpanSuppColl.OHA.Length > 0)
                            {
                                //Draw left dimension line
                                pt1 = new SKPoint(0, BeamTop + beamh + BeamSpace);
                                canvas.DrawLine(pt1, new SKPoint(0, EndDimdTail), paintLabelStroke);
                                pt1 = new SKPoint(0, BeamTop + beamh + SupportHeight + BeamSpace);
                                DrawVerticalText(canvas, "0", textpaint, pt1, true);
                            }

                            if (mSpanSuppColl.OHB.Length > 0)
                            {
                                pt1 = new SKPoint(totallen, BeamTop + beamh + BeamSpace);
                                canvas.DrawLine(pt1,
                                    new SKPoint(totallen,
                                        EndDimdTail),
                                    paintLabelStroke);
                                pt1 = new SKPoint(totallen, BeamTop + beamh + SupportHeight + BeamSpace);
                                DrawVerticalText(canvas, totallen.ToString(), textpaint, pt1,false);
                            }


                            var item = mSpanSuppColl.ItemSupport(1);

                            for (var ii = 1; ii <= mSpanSuppColl.SupportCount; ii++)
                            {
                                supp = mSpanSuppColl.ItemSupport(ii);
                                pt1 = new SKPoint((float)supp.Pos.StartPos, StartDimd);
                                canvas.DrawLine(pt1, new SKPoint((float)supp.Pos.StartPos, EndDimdTail),
                                    paintLabelStroke);

                                DrawVerticalText(canvas, supp.Pos.StartPos.ToString().Trim(), textpaint, pt1, false);

                                pt1 = new SKPoint((float)supp.Pos.RightPosition, StartDimd);
                                canvas.DrawLine(pt1, new SKPoint((float)supp.Pos.RightPosition, EndDimdTail),
                                    paintLabelStroke);

                                DrawVerticalText(canvas, supp.Pos.RightPosition.ToString().Trim(), textpaint, pt1, true);
                            }
                        }


                        // The overall length goes above the beam, mirroring the layout below:
                        // extension lines run from one gap to one gap plus BeamTail above the beam
                        // top, with the dimension two-thirds of the way up.
                        if (Context == eContext.SpansAndSupports)
                        {
                            StartDimd = BeamTop - BeamSpace;
                            EndDimdTail = BeamTop - BeamSpace - BeamTail;
                            beamspaceup = (StartDimd - (StartDimd - EndDimdTail)*2/3);

                            canvas.DrawLine(new SKPoint(0, StartDimd), new SKPoint(0, EndDimdTail), paintLabelStroke);

                            canvas.DrawLine(new SKPoint(totallen, StartDimd),
                                new SKPoint(totallen, EndDimdTail), paintLabelStroke);
                            
                            pt1 = new SKPoint(0, beamspaceup);

                            pt2 = new SKPoint(totallen, beamspaceup);

                            if (!mSpanSuppColl.IsIndicitiveSpanInfo)
                            {
                                caption = totallen.ToString();
                            }
                            else
                            {
                                caption = "Length";
                            }

                            DrawCappedDimensionLine(canvas, pt1, pt2,
                                caption, true, false, false);
                        }

                        // Support numbers are added in every view that draws these dimensions.
                        DrawSupportLetters(canvas);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the support numbers 1 to n under each support's midpoint, each inside a grey circle,
    /// just below the dimension rows. The circle radius is the width of "A" at 12 px, and each
    /// number starts half that width left of the midpoint.
    /// </summary>
    private void DrawSupportLetters(SKCanvas canvas)
    {
        using (var paintLabel = new SKPaint())
        {
            paintLabel.Style = SKPaintStyle.Stroke;
            paintLabel.Typeface = SKTypeface.FromFamilyName("arial");
            paintLabel.Color = SKColors.Gray;
            paintLabel.StrokeWidth = 1f / scalex;


            using (var paintLabelBold = new SKPaint())
            {
                paintLabelBold.Style = SKPaintStyle.Fill;
                paintLabelBold.Typeface = SKTypeface.FromFamilyName("arial");
                paintLabelBold.Color = SKColors.Black;
                paintLabelBold.StrokeWidth = 1f / scalex;

                string text;
                calsavikSpanItem supp;


                var beamh = BeamHeight;


                paintLabel.StrokeWidth = (StrokeWidth * 0.75f) / scalex;
                paintLabelBold.TextSize = 12f / scalex;
                paintLabel.TextSize = 30f / scalex;

                // Baseline for the numbers: one text height below the end of the extension lines.
                var EndDimd = BeamTop + beamh + SupportHeight + BeamSpace + BeamTail + paintLabelBold.TextSize;

                var sym = paintLabelBold.MeasureText("A") / 2;

                SKPoint pt1;
                SKPoint pt2;


                // The circle centre is half a text height above that baseline, less one pixel, so
                // the number sits inside the circle.
                var yy = EndDimd - paintLabelBold.TextSize / 2 - (1 / scalex);

                for (var ii = 1; ii <= mSpanSuppColl.SupportCount; ii++)
                {
                    supp = mSpanSuppColl.ItemSupport(ii);

                    text = ii.ToString();
                    pt2 = new SKPoint((float)supp.Pos.MidPoint, yy);
                    canvas.DrawCircle(pt2, sym * 2, paintLabel);

                    pt1 = new SKPoint((float)supp.Pos.MidPoint - sym, EndDimd - 3 / scalex);
                    canvas.DrawText(text, pt1, paintLabelBold);
                }
            }
        }
    }

    /// <summary>
    /// Fills a red bracket shape over one end of the beam. Direction 1 draws at the start: 75 units
    /// wide along the top edge, down to mid-depth, then out to 150 units at the bottom edge.
    /// Direction −1 mirrors this leftward from xPos, with a reach of 100 units; any other direction
    /// draws no bracket. Both widths are in model units, so they shrink with the beam on screen.
    /// </summary>
    private void DrawBrackets(SKCanvas canvas, float xPos, int direction)
    {
        var beamh = BeamHeight;


        using (var brush = new SKPaint())
        {
            brush.Style = SKPaintStyle.Stroke;
            brush.Color = SKColors.Red;


            using (var myStroke = new SKPaint())
            {
                myStroke.Style = SKPaintStyle.Fill;
                myStroke.Color = SKColors.Red;

                if (direction == 1)
                {
                    // The inner vertices are measured from x = 0, which matches xPos because
                    // DoRebuild passes 0 for this direction.
                    float bracketwith = 150;

                    var path = new SKPath();
                    var vertices = new SKPoint[5];
                    vertices[0] = new SKPoint(xPos, BeamTop);
                    vertices[1] = new SKPoint(0.5f * bracketwith, BeamTop);
                    vertices[2] = new SKPoint(0.5f * bracketwith, BeamTop + 0.5f * beamh);
                    vertices[3] = new SKPoint(bracketwith, beamh + BeamTop);
                    vertices[4] = new SKPoint(xPos, beamh + BeamTop);

                    path.AddPoly(vertices);

                    canvas.DrawPath(path, myStroke);
                }

                if (direction == -1)
                {
                    float bracketwith = 100;


                    var path = new SKPath();
                    var vertices = new SKPoint[5];
                    vertices[0] = new SKPoint(xPos, BeamTop);
                    vertices[1] = new SKPoint(xPos - 0.5f * bracketwith, BeamTop);
                    vertices[2] = new SKPoint(xPos - 0.5f * bracketwith, BeamTop + 0.5f * beamh);
                    vertices[3] = new SKPoint(xPos - bracketwith, beamh + BeamTop);
                    vertices[4] = new SKPoint(xPos, beamh + BeamTop);

                    path.AddPoly(vertices);

                    canvas.DrawPath(path, myStroke);
                }

                // The end labels are drawn with every bracket, and DoRebuild draws them once more;
                // the repeats land in the same place.
                DrawDimensionForBrackets(canvas);
            }
        }
    }

    /// <summary>
    /// Marks both beam ends with an extension line and an upward x label at 15 px: "0" at the start
    /// and the total length at the end, both to the right of their line.
    /// </summary>
    private void DrawDimensionForBrackets(SKCanvas canvas)
    {
        SKPoint pt1;

        var beamh = BeamHeight;

        var totallen = (float)mSpanSuppColl.TotalLengthSpansAndSupports;

        // Extension lines run from one gap below the beam down to the same tail end that
        // DrawDimensions uses.
        var EndDimdTail = BeamTop + beamh + SupportHeight + BeamSpace + BeamTail;


        using (var paintLabel = new SKPaint
               {
                   Style = SKPaintStyle.Stroke,
                   Typeface = SKTypeface.FromFamilyName("arial"),
                   Color = SKColors.Black
               })
        {
            using (var textpaint = new SKPaint
                   {
                       Style = SKPaintStyle.Stroke,
                       Typeface = SKTypeface.FromFamilyName("arial"),
                       Color = SKColors.Black
                   })
            {
                using (var paintLabelStroke = new SKPaint
                       {
                           Style = SKPaintStyle.Fill,
                           Typeface = SKTypeface.FromFamilyName("arial"),
                           Color = SKColors.Gray
                       })
                {
                    using (var paintLabelSupport = new SKPaint
                           {
                               Style = SKPaintStyle.Fill,
                               Typeface = SKTypeface.FromFamilyName("arial"),
                               Color = SKColors.Black
                           })
                    {
                        paintLabelSupport.TextSize = 15f / scalex;

                        pt1 = new SKPoint(0, BeamTop + beamh + BeamSpace);
                        canvas.DrawLine(pt1, new SKPoint(0, EndDimdTail), paintLabelStroke);
                        pt1 = new SKPoint(0, BeamTop + beamh + SupportHeight + BeamSpace);
                        DrawVerticalText(canvas, "0", paintLabelSupport, pt1, true);


                        pt1 = new SKPoint(totallen, BeamTop + beamh + BeamSpace);
                        canvas.DrawLine(pt1,
                            new SKPoint(totallen,
                                EndDimdTail),
                            paintLabelStroke);
                        pt1 = new SKPoint(totallen, BeamTop + beamh + SupportHeight + BeamSpace);
                        DrawVerticalText(canvas, totallen.ToString(), paintLabelSupport, pt1, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used on phone to draw UDL Loads
    /// </summary>
    /// <param name="canvas"></param>
    private void DrawUDLLoadsForPhone(SKCanvas canvas)
    {
        // Draws one load type as flat bars above the beam: dead loads from the image collection at
        // their value in pixels, live loads at UDL × 10 px and floor width at 20 px per unit. It
        // then draws end lines above the tallest bar and, for each load, a dimension with its
        // length as text. Dead and live loads get arrowheads; floor width uses a capped dimension
        // line.
        using (var paintBeam = new SKPaint())
        {
            paintBeam.Style = SKPaintStyle.Stroke;
            paintBeam.Color = SKColors.Black;
        
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Fill;

                using (var paintBlack = new SKPaint())
                {
                    paintBlack.Style = SKPaintStyle.Fill;
                    paintBlack.Typeface = SKTypeface.FromFamilyName("arial");
                    paintBlack.Color = SKColors.Gray;

                    using (var paintWhite = new SKPaint())
                    {
                        paintWhite.Style = SKPaintStyle.Fill;
                        paintWhite.Typeface = SKTypeface.FromFamilyName("arial");
                        paintWhite.Color = SKColors.Black;

                        // Bar colour by load type: dark blue for dead, dark green for live and
                        // purple otherwise.
                        if (Context == eContext.DeadLoads)
                        {
                            paint.Color = SKColors.DarkBlue;
                        }
                        else if (Context == eContext.LiveLoads)
                        {
                            paint.Color = SKColors.DarkGreen;
                        }
                        else
                        {
                            paint.Color = SKColors.Purple;
                        }


                        var totallen = (float)mSpanSuppColl.TotalLengthSpansAndSupports;
                        paintBeam.StrokeWidth = (StrokeWidth) / scalex;
                        paintBlack.StrokeWidth = ((StrokeWidth * 0.75f) / scalex);
                        paintWhite.TextSize = 30f / scalex;
                        paintBlack.TextSize = 3f / scalex;

                        // Bars sit 10 canvas units above the beam, a fixed model distance rather
                        // than a pixel one.
                        var startpos = BeamTop - 10;

                        SKRect rect;

                        float maxheight = 0;
                        float intheight;


                        if (Context == eContext.DeadLoads)
                        {
                            foreach (var item in mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl)
                            {
                                // Dead load heights are value / scalex and are not halved.
                                // maxheight uses the same value, so the arrow band is placed
                                // above the full bar height.
                                intheight = ((float)item.Value) / scalex;
                                rect = new SKRect((float)item.StartPosition, startpos - intheight,
                                    (float)item.RightPosition, startpos);

                                if ((item.Value) > maxheight)
                                {
                                    maxheight = (float)item.Value;
                                }

                                canvas.DrawRect(rect, paint);
                            }
                        }
                        else if (Context == eContext.LiveLoads)
                        {
                            foreach (var item in mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl)
                            {
                                // Example: a UDL of 1.5 gives a 15 px bar, and maxheight keeps the
                                // largest raw pixel value, which udlheight below turns into canvas
                                // units.
                                intheight = ((float)item.Value.UDL) * 10 / scalex;
                                rect = new SKRect((float)item.StartPosition, startpos - intheight,
                                    (float)item.RightPosition, startpos);


                                if ((item.Value.UDL * 10) > maxheight)
                                {
                                    maxheight = ((float)item.Value.UDL * 10);
                                }

                                canvas.DrawRect(rect, paint);
                            }
                        }
                        else if (Context == eContext.FLW)
                        {
                            foreach (var item in mScreenViewModel.AllLoads.FLWLoadUDLColl)
                            {
                                intheight = ((float)item.Value) * 20 / scalex;
                                rect = new SKRect((float)item.StartPosition, startpos - intheight,
                                    (float)item.RightPosition, startpos);

                                if ((item.Value * 50 > maxheight))
                                {
                                    maxheight = (float)item.Value * 20;
                                }

                                canvas.DrawRect(rect, paint);
                            }
                        }

                        // maxheight is in pixels, so dividing by scalex gives the tallest bar in
                        // canvas units.
                        var udlheight = maxheight / scalex;


                        // End lines rise from the bar base to BeamTail above the tallest bar.
                        // Dimensions sit halfway along that last stretch, and the captions sit one
                        // gap above it.
                        var beamtop = (startpos - udlheight) - BeamTail;

                        var textplace = beamtop + BeamTail / 2;

                        var space = beamtop - BeamSpace;


                        // Only the two beam ends get these lines, unlike the combined view, which
                        // marks every segment boundary.
                        canvas.DrawLine(new SKPoint(0, startpos), new SKPoint(0, beamtop), paintBlack);
                        canvas.DrawLine(new SKPoint(totallen, startpos), new SKPoint(totallen, beamtop), paintBlack);


                        if (Context == eContext.DeadLoads)
                        {
                            foreach (var item in mScreenViewModel.AllLoadsImageColl.DeadLoadUDLColl)
                            {
                                var pt1 = new SKPoint((float)item.StartPosition, textplace);
                                var pt2 = new SKPoint((float)item.RightPosition, textplace);
                                canvas.DrawLine(pt1, pt2, paintBlack);

                                // Each arrowhead's tip sits on the dimension end and points
                                // outward, toward the limit of the load.
                                DrawArrow(canvas, pt1, false);
                                DrawArrow(canvas, pt2, true);

                                var caption = item.Position.Length.ToString();
                                pt1 = new SKPoint((float)item.StartPosition + (float)item.Position.Length / 2 -
                                                  paintWhite.MeasureText(caption) / 2, space);
                                canvas.DrawText(caption, pt1, paintBlack);
                            }
                        }

                        else if (Context == eContext.LiveLoads)
                        {
                            foreach (var item in mScreenViewModel.AllLoadsImageColl.LiveLoadUDLColl)
                            {
                                var pt1 = new SKPoint((float)item.StartPosition, textplace);
                                var pt2 = new SKPoint((float)item.RightPosition, textplace);
                                canvas.DrawLine(pt1, pt2, paintBlack);


                                DrawArrow(canvas, pt1, false);
                                DrawArrow(canvas, pt2, true);


                                var caption = item.Position.Length.ToString();
                                pt1 = new SKPoint((float)item.StartPosition + (float)item.Position.Length / 2 -
                                                  paintWhite.MeasureText(caption) / 2, space);
                                canvas.DrawText(caption, pt1, paintBlack);
                            }
                        }
                        else if (Context == eContext.FLW)
                        {
                            foreach (var item in mScreenViewModel.AllLoads.FLWLoadUDLColl)
                            {
                                var pt1 = new SKPoint((float)item.Position.StartPos, textplace);
                                var pt2 = new SKPoint((float)item.Position.RightPosition, textplace);

                                var caption = item.Position.Length.ToString();
                                // The floor-width dimension has white text.
                                DrawCappedDimensionLine(canvas, pt1, pt2, caption, true, false, false, true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the walls without their dimension chain, then every web hole in groups: holes in
    /// cantilever A, holes in each span, holes in cantilever B, and last the preview hole. The
    /// grouping matters because DrawEachWebHole runs a full dimension line back to the support only
    /// for the first or last hole of a group.
    /// </summary>
    private void DrawWebHoles(SKCanvas canvas)
    {
        // The JoistHoles view includes the wall collection, so walls appear over the beam here as
        // well.
        DrawConcentratedLoadsAndWalls(canvas, false);

        var lstholes = new List<HoleModel>();

        // Cantilever A holes are those whose centre lies less than CantileverALength from the beam
        // start.
        if (mScreenViewModel.SpanSuppColl.CantileverALength > 0)
        {
            foreach (var mhole in mScreenViewModel.HoleItems)
            {
                if (mhole.CentrePosition < mScreenViewModel.SpanSuppColl.CantileverALength)
                {
                    lstholes.Add(mhole);
                }
            }

            if (lstholes.Count > 0)
            {
                DrawEachWebHole(canvas, lstholes);
            }
        }


        // GetSpanAtPos maps a hole centre to a span number, and each pass of this loop collects
        // the holes of span ii in HoleItems order.
        for (var ii = 1; ii <= mScreenViewModel.SpanSuppColl.SupportCount; ii++)
        {
            lstholes = new List<HoleModel>();

            foreach (var mhole in mScreenViewModel.HoleItems)
            {
                int spanpos;
                spanpos = mScreenViewModel.SpanSuppColl.GetSpanAtPos(mhole.CentrePosition);

                if (spanpos == ii)
                {
                    lstholes.Add(mhole);
                }
            }

            if (lstholes.Count > 0)
            {
                DrawEachWebHole(canvas, lstholes);
            }
        }


        // Cantilever B holes are those whose centre lies within CantileverBLength of the beam end.
        if (mScreenViewModel.SpanSuppColl.CantileverBLength > 0)
        {
            lstholes = new List<HoleModel>();

            foreach (var mhole in mScreenViewModel.HoleItems)
            {
                if (mhole.CentrePosition >
                    mScreenViewModel.SpanSuppColl.TotalLengthSpansAndSupports -
                    mScreenViewModel.SpanSuppColl.CantileverBLength)
                {
                    lstholes.Add(mhole);
                }
            }

            if (lstholes.Count > 0)
            {
                DrawEachWebHole(canvas, lstholes);
            }
        }

        // The preview hole is drawn on its own with IsTempHole set, which moves its dimension
        // above the beam and leaves out its label.
        if (mTempHole != null)
        {
            lstholes = new List<HoleModel>();
            lstholes.Add(mTempHole);

            if (lstholes.Count > 0)
            {
                DrawEachWebHole(canvas, lstholes, true);
            }
        }
    }

    /// <summary>
    /// Draws a group of holes and, for each one, a dimension from its nearest support. Circles are
    /// measured to their centre, other shapes to the edge facing the support. An exception ends
    /// only this group, and DrawWebHoles goes on to the next.
    /// </summary>
    private void DrawEachWebHole(SKCanvas canvas, List<HoleModel> lstHoles,
        bool IsTempHole = false)
    {
        try
        {
            using (var paintHole = new SKPaint())
            {
                paintHole.Style = SKPaintStyle.Stroke;
                paintHole.Color = SKColors.Black;
            
                using (var paintFailed = new SKPaint())
                {
                    paintFailed.Style = SKPaintStyle.Fill;
                    paintFailed.Color = SKColors.Red;

                    using (var paintLabelRegular = new SKPaint())
                    {
                        paintLabelRegular.Style = SKPaintStyle.Fill;
                        paintLabelRegular.Typeface = SKTypeface.FromFamilyName("arial");
                        paintLabelRegular.Color = SKColors.Black;

                        using (var paintLabelBold = new SKPaint())
                        {
                            paintLabelBold.Style = SKPaintStyle.Fill;
                            paintLabelBold.Typeface = SKTypeface.FromFamilyName("arial");
                            paintLabelBold.Color = SKColors.Black;

                            using (var paintLabel = new SKPaint())
                            {
                                paintLabel.Style = SKPaintStyle.Fill;
                                paintLabel.Typeface = SKTypeface.FromFamilyName("arial");
                                paintLabel.Color = SKColors.Black;

                                var beamh = BeamHeight;


                                float StartDimd;
                                float EndDimdTail;
                                float beamspaceup;

                                float textvalue = 0;
                                float textlabel = 0;
                                // The preview hole's dimension row goes above the beam, and
                                // regular holes' rows go below the supports. For regular holes,
                                // textlabel puts the hole label above the beam.
                                if (IsTempHole)
                                {
                                    StartDimd = BeamTop - BeamSpace;
                                    EndDimdTail = BeamTop - BeamSpace - BeamTail;
                                    beamspaceup = StartDimd - ((StartDimd - EndDimdTail) * 2 / 3);
                                    textvalue = EndDimdTail - BeamSpace - paintLabel.TextSize;
                                }
                                else
                                {
                                    StartDimd = BeamTop + BeamHeight + SupportHeight + BeamSpace;
                                    EndDimdTail = BeamTop + BeamHeight + SupportHeight + BeamSpace + BeamTail;
                                    beamspaceup = BeamTop + BeamHeight + SupportHeight + BeamSpace +
                                                  ((EndDimdTail - StartDimd) / 2);
                                    textvalue = EndDimdTail + (BeamSpace * 4);
                                    textlabel = BeamTop - BeamSpace - paintLabel.TextSize;
                                }

                                SKPoint pt1;


                                string text = "";
                                string caption = "";


                                paintLabel.TextSize = 14 / scalex;
                                paintLabelBold.TextSize = 14f / scalex;
                                paintLabelRegular.TextSize = 14f / scalex;


                                paintHole.StrokeWidth = (StrokeWidth) / scalex;
                                paintLabelBold.StrokeWidth = ((StrokeWidth * 0.75f) / scalex);
                                paintLabelRegular.StrokeWidth =
                                    ((StrokeWidth * 0.75f) / scalex);


                                SKRect rect;

                                // Invalid regions come from the span collection, based on the wall
                                // point loads.
                                List<calsavikCS_Position> all_wallconcentratedloadinvalidareas =
                                    mSpanSuppColl.GetConsolidatedInvalidRegions(
                                        mScreenViewModel.AllLoads.PointLoadWallColl);

                                //Draw Invalid Areas
                                if (ProductAndSection.Product.CrossSection == calsavikEnumCrossSection.Hollow)
                                {
                                    // For hollow sections the regions are shaded over the full
                                    // beam depth: consolidated wall regions in red and back-span
                                    // regions in maroon. This runs once per group, so the same
                                    // regions are painted again for each group.
                                    foreach (var item in all_wallconcentratedloadinvalidareas)
                                    {
                                        rect = new SKRect((float)item.StartPos, BeamTop,
                                            (float)item.RightPosition, BeamTop + beamh);
                                        canvas.DrawRect(rect, paintFailed);
                                    }

                                    foreach (calsavikCS_Position item in mSpanSuppColl.GetInvalidBackSpanRegions(mScreenViewModel.AllLoads.PointLoadWallColl))
                                    {
                                        rect = new SKRect((float)item.StartPos, BeamTop,
                                            (float)item.RightPosition, BeamTop + beamh);
                                        paintFailed.Color=SKColors.Maroon;
                                        canvas.DrawRect(rect, paintFailed);
                                    }
                                }


                                int count = 0;

                                // Hole labels start half the width of an X left of the hole
                                // centre.
                                float limit = paintLabelBold.MeasureText("X")/2;
                                
                                // count numbers the holes within the group, so count == 1 and
                                // count == lstHoles.Count pick out the first and last holes.
                                foreach (HoleModel hle in lstHoles)
                                {
                                   
                                    count++;
                                    bool lefttohole = false;
                                    bool righttohole = false;

                                    righttohole = false;

                                    decimal nearestsup;
                                    decimal pos = 0;

                                    // The hole is drawn before its dimension so the leader and
                                    // arrow land on top of it.
                                    DrawWebHole(canvas, hle, beamh);

                                    if (hle.HoleShape == calsavikEnumHoleShape.Circle)
                                    {
                                        righttohole = true;
                                    }

                                    // GetClosestSupport returns the x of the nearest support and
                                    // sets lefttohole. When true, the support lies left of the
                                    // hole, as the subtractions below show.
                                    nearestsup = mScreenViewModel.SpanSuppColl.GetClosestSupport(hle.CentrePosition,
                                        ref lefttohole);

                                    // Example: with a support at 3000 on the left, a rectangular
                                    // hole from 3400 to 3600 gives 3400 − 3000 = 400, and a circle
                                    // centred at 3500 gives 500. With the support on the right,
                                    // the hole's right edge, or the centre for a circle, is
                                    // subtracted from the support x.
                                    if (lefttohole == true)
                                    {
                                        if (righttohole == true)
                                        {
                                            pos = hle.CentrePosition - nearestsup;
                                        }
                                        else
                                        {
                                            pos = hle.StartPosition - nearestsup;
                                        }
                                    }
                                    else
                                    {
                                        if (righttohole == true)
                                        {
                                            pos = nearestsup - hle.CentrePosition;
                                        }
                                        else
                                        {
                                            pos = nearestsup - hle.RightPosition;
                                        }
                                    }


                                    float distbetweensupports = 0;

                                    // distbetweensupports is the x of the measured point on the
                                    // hole (centre, start or right edge), where the arrow and
                                    // leader are placed.
                                    if (hle.HoleShape == calsavikEnumHoleShape.Circle)
                                    {
                                        distbetweensupports = (float)hle.CentrePosition;
                                    }
                                    else if (lefttohole == true)
                                    {
                                        distbetweensupports = (float)hle.StartPosition;
                                    }
                                    else
                                    {
                                        distbetweensupports = (float)hle.RightPosition;
                                    }

                                    text = hle.EnteredDimension.ToString();
                                    pt1 = new SKPoint(distbetweensupports, beamspaceup);

                                    // Only one hole per group gets a line all the way back to the
                                    // support: the first hole when the support is on the left, the
                                    // last when it is on the right. Every other hole gets a stub
                                    // 1.1 times the width of its EnteredDimension text.
                                    if (lefttohole)
                                    {
                                        if (count == 1)
                                        {
                                            canvas.DrawLine(new SKPoint((float)nearestsup, beamspaceup), pt1,
                                                paintLabelRegular);
                                        }
                                        else
                                        {
                                            canvas.DrawLine(new SKPoint(
                                                    (float)(distbetweensupports - (paintLabel.MeasureText(text) * 1.1)),
                                                    beamspaceup),
                                                pt1, paintLabelRegular);
                                        }
                                    }
                                    else
                                    {
                                        if (count == lstHoles.Count)
                                        {
                                            canvas.DrawLine(new SKPoint((float)nearestsup, beamspaceup), pt1,
                                                paintLabelRegular);
                                        }
                                        else
                                        {
                                            canvas.DrawLine(pt1,
                                                new SKPoint(
                                                    (float)(distbetweensupports + (paintLabel.MeasureText(text) * 1.1)),
                                                    beamspaceup), paintLabelRegular);
                                        }
                                    }

                                    // Extension line at the support itself.
                                    canvas.DrawLine(new SKPoint((float)nearestsup, StartDimd),
                                        new SKPoint((float)nearestsup, EndDimdTail), paintLabelRegular);

                                    // The arrow tip sits on the measured point and points away
                                    // from the support side.
                                    DrawArrow(canvas, pt1, lefttohole);

                                    // Leader from the dimension row to the beam's mid-depth at the
                                    // measured point; for the preview hole it comes down from
                                    // above the beam.
                                    canvas.DrawLine(new SKPoint(distbetweensupports, EndDimdTail),
                                        new SKPoint(distbetweensupports, (BeamTop + (beamh / 2))), paintLabelRegular);

                                    // The distance text is centred on the point for the preview
                                    // hole; for other holes it is placed on the support side of
                                    // the point.
                                    if (IsTempHole)
                                    {
                                        pt1 = new SKPoint(distbetweensupports - paintLabel.MeasureText(pos.ToString()) / 2,
                                            textvalue);
                                    }
                                    else
                                    {
                                        if (lefttohole)
                                        {
                                            pt1 = new SKPoint(distbetweensupports - paintLabel.MeasureText(pos.ToString()),
                                                textvalue);
                                        }
                                        else
                                        {
                                            pt1 = new SKPoint(distbetweensupports,
                                                textvalue);
                                        }
                                    }

                                    canvas.DrawText(pos.ToString(), pt1, paintLabelRegular);


                                    // Only regular holes show their HoleLabel above the beam.
                                    if (!IsTempHole)
                                    {
                                        caption = hle.HoleLabel;
                                        pt1 = new SKPoint((float)hle.CentrePosition - limit, textlabel);
                                        canvas.DrawText(caption, pt1, paintLabelBold);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex,"DrawWebHoles");
        }
    }

    //Used to Draw Single Holes
    private void DrawWebHole(SKCanvas canvas, HoleModel hle, float thisbeamhgt)
    {
        // Draws one hole at the beam's mid-depth, filled red for Failed, green for Ok and black
        // otherwise, with a thin black outline. Sizes are scaled by BeamHeight / DepthDisplay,
        // which is about 1 in the hole view, and reduced by the outline width.
        using (var paintBlack = new SKPaint())
        {
            paintBlack.Style = SKPaintStyle.Fill;
            paintBlack.Color = SKColors.Black;

            using (var paintInvalid = new SKPaint())
            {
                paintInvalid.Style = SKPaintStyle.Stroke;
                paintInvalid.Color = SKColors.Black;
            
                using (var paintFailed = new SKPaint())
                {
                    paintFailed.Style = SKPaintStyle.Fill;
                    paintFailed.Color = SKColors.Red;

                    using (var paintOk = new SKPaint())
                    {
                        paintOk.Style = SKPaintStyle.Fill;
                        paintOk.Color = SKColors.Green;

                        var fill = paintBlack;
                        if (hle.HoleStatus == HoleModel.eHoleStatus.Failed)
                        {
                            fill = paintFailed;
                        }
                        else if (hle.HoleStatus == HoleModel.eHoleStatus.Ok)
                        {
                            fill = paintOk;

                        }

                        paintInvalid.StrokeWidth = (1f / scalex);


                        SKRect rect;

                        var ratio = BeamHeight / ProductAndSection.Section.DepthDisplay;

                        var holeheight = (float)hle.HeightDiameter * ratio - paintInvalid.StrokeWidth;
                        var holewidth = (float)hle.Width * ratio - paintInvalid.StrokeWidth;


                        // A circle uses HeightDiameter as its diameter and a square uses it for
                        // both sides; a rectangle takes Width across and HeightDiameter down. Any
                        // other shape draws nothing.
                        if (hle.HoleShape == calsavikEnumHoleShape.Circle)
                        {
                            canvas.DrawCircle(new SKPoint((float)hle.CentrePosition, BeamTop + (thisbeamhgt / 2)),
                                holeheight / 2, fill);
                            canvas.DrawCircle(new SKPoint((float)hle.CentrePosition, BeamTop + (thisbeamhgt / 2)),
                                holeheight / 2, paintInvalid);
                        }
                        else if (hle.HoleShape == calsavikEnumHoleShape.Rectangle)
                        {
                            rect = new SKRect((float)hle.CentrePosition - (holewidth / 2),
                                BeamTop + (BeamHeight / 2) - (holeheight / 2),
                                (float)hle.CentrePosition + (holewidth / 2),
                                BeamTop + (BeamHeight / 2) + (holeheight / 2));
                            canvas.DrawRect(rect, fill);
                            canvas.DrawRect(rect, paintInvalid);
                        }
                        else if (hle.HoleShape == calsavikEnumHoleShape.Square)
                        {
                            rect = new SKRect((float)hle.CentrePosition - (holeheight / 2),
                                BeamTop + (BeamHeight / 2) - (holeheight / 2),
                                (float)hle.CentrePosition + (holeheight / 2),
                                BeamTop + (BeamHeight / 2) + (holeheight / 2));
                            canvas.DrawRect(rect, fill);
                            canvas.DrawRect(rect, paintInvalid);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets a hole's CentrePosition from its support reference. The second space-separated word of
    /// LocateFrom is parsed as a support number, which throws if there are fewer than two words or
    /// the word is not a number, and it indexes Supports. DisplayPosition is measured leftward from
    /// the support's start or rightward from its right edge, as set by LeftOrRight, compared
    /// case-insensitively.
    /// </summary>
    private void CalculateWebHolePos(HoleModel hle)
    {
        var splits = hle.LocateFrom.Split(' ');
        var spannumber = int.Parse(splits[1]);


        var supparray = mScreenViewModel.SpanSuppColl.Supports;
        var supp = supparray[spannumber];

        // First support: a position is set only when overhang A exists, left of the support start
        // for "left" and at the support's right edge otherwise. Without overhang A the position is
        // left unchanged.
        if (spannumber == 1)
        {
            if (mScreenViewModel.SpanSuppColl.OHA.Length > 0)
            {
                if (hle.LeftOrRight.ToLower() == "left")
                {
                    var pos = supp.Pos.StartPosition - hle.DisplayPosition;
                    hle.CentrePosition = pos;
                }
                else
                {
                    hle.CentrePosition = supp.Pos.RightPosition;
                }
            }
        }
        else if (spannumber == mScreenViewModel.SpanSuppColl.Supports.Count)
        {
            // Last support: with overhang B only a "right" hole is placed, right of the support's
            // right edge. Without overhang B every hole is placed left of the support's start.
            if (mScreenViewModel.SpanSuppColl.OHB.Length > 0)
            {
                if (hle.LeftOrRight.ToLower() == "right")
                {
                    var pos = supp.Pos.RightPosition + hle.DisplayPosition;
                    hle.CentrePosition = pos;
                }
            }
            else
            {
                var pos = supp.Pos.StartPosition - hle.DisplayPosition;
                hle.CentrePosition = pos;
            }
        }
        else
        {
            // Interior supports allow either side.
            if (hle.LeftOrRight.ToLower() == "left")
            {
                var pos = supp.Pos.StartPosition - hle.DisplayPosition;
                hle.CentrePosition = pos;
            }
            else
            {
                var pos = supp.Pos.RightPosition + hle.DisplayPosition;
                hle.CentrePosition = pos;
            }
        }
    }

    /// <summary>
    /// One marker in the strip above the beam: a wall glyph, or a point-load arrow when
    /// IsConcentrated is set. Pos is its x in model units, Text its caption, and Paint its fill
    /// whenever Text is not empty.
    /// </summary>
    public class Wall_Concentrated
    {
        public string Text;
        public SKPaint Paint;
        public decimal Pos;
        public bool IsConcentrated;
    }

    //Used to Draw Wall And Concentrated Loads
    private void DrawConcentratedLoadsAndWalls(SKCanvas canvas, bool drawdimensions = true)
    {
        // Draws walls and point loads as markers above the beam. When drawdimensions is set, it
        // also draws a chain of dimensions from the beam start to each marker in order of
        // position. Context decides which collections are included, and mTempWallPos adds one
        // unlabelled marker.
        using (var paintFlange = new SKPaint())
        {
            paintFlange.Style = SKPaintStyle.Stroke;
            paintFlange.Color = SKColors.Black;
        
            using (var paintYellow = new SKPaint())
            {
                paintYellow.Style = SKPaintStyle.Fill;
                paintYellow.Color = SKColors.Yellow;

                using (var concentratepaintYellow = new SKPaint())
                {
                    concentratepaintYellow.Style = SKPaintStyle.Fill;
                    concentratepaintYellow.StrokeWidth = 5f / scalex;
                    concentratepaintYellow.Color = SKColors.Yellow;

                    using (var concentratepaintBrown = new SKPaint())
                    {
                        concentratepaintBrown.Style = SKPaintStyle.Fill;
                        concentratepaintBrown.Color = SKColors.Brown;

                        using (var concentratepaintTeal = new SKPaint())
                        {
                            concentratepaintTeal.Style = SKPaintStyle.Fill;
                            concentratepaintTeal.StrokeWidth = 5f / scalex;
                            concentratepaintTeal.Color = SKColors.Teal;

                            using (var concentratepaintOrange = new SKPaint())
                            {
                                concentratepaintOrange.Style = SKPaintStyle.Fill;
                                concentratepaintOrange.StrokeWidth = 5f / scalex;
                                concentratepaintOrange.Color = SKColors.DarkOrange;

                                using (var labelpaint = new SKPaint())
                                {
                                    labelpaint.Style = SKPaintStyle.Fill;
                                    labelpaint.TextSize = 10f / scalex;
                                    labelpaint.Typeface = SKTypeface.FromFamilyName("arial");

                                    using (var textpaint = new SKPaint())
                                    {
                                        textpaint.Style = SKPaintStyle.Fill;
                                        textpaint.Typeface = SKTypeface.FromFamilyName("arial", SKTypefaceStyle.Bold);
                                        textpaint.Color = SKColors.Gray;


                                        var Wall_Concentratedcoll = new List<Wall_Concentrated>();
                                        Wall_Concentrated Wall_ItemCollect;
                                        int letter;

                                        // Walls come from mAllLoads, each placed at the midpoint
                                        // of its Position and filled brown.
                                        if ((Context == eContext.PerpWalls) | (Context == eContext.AllLoads) |
                                            (Context == eContext.JoistHoles))
                                        {
                                            foreach (calsavikLoads.calsavikPointLoad_Wall wall in mAllLoads.PointLoadWallColl)
                                            {
                                                Wall_ItemCollect = new Wall_Concentrated();
                                                Wall_ItemCollect.Pos = wall.Position.MidPoint;
                                                Wall_ItemCollect.IsConcentrated = false;
                                                Wall_ItemCollect.Text = wall.Text;
                                                Wall_ItemCollect.Paint = concentratepaintBrown;
                                                Wall_Concentratedcoll.Add(Wall_ItemCollect);
                                            }
                                        }

                                        // In the AllLoads view, letter numbers unlabelled point
                                        // loads across floor and roof loads together. It advances
                                        // for every point load, labelled or not, so floor captions
                                        // "", "P", "" become 1, P, 3, and a following unlabelled
                                        // roof load becomes 4.
                                        letter = 1;


                                        if ((Context == eContext.FloorAreaConcentrated) |
                                            (Context == eContext.AllLoads))
                                        {
                                            foreach (calsavikLoads.calsavikPointLoad_FloorConcentrated concentrated in
                                                     mAllLoads.PointLoadFloorConcentratedColl)
                                            {
                                                Wall_ItemCollect = new Wall_Concentrated();
                                                Wall_ItemCollect.Pos = concentrated.Position.MidPoint;
                                                Wall_ItemCollect.IsConcentrated = true;

                                                if (Context == eContext.AllLoads)
                                                {
                                                    if (!string.IsNullOrEmpty(concentrated.Text))
                                                    {
                                                        Wall_ItemCollect.Text = concentrated.Text;
                                                    }
                                                    else
                                                    {
                                                        Wall_ItemCollect.Text = letter.ToString();
                                                    }
                                                    letter++;
                                                }
                                                else
                                                {
                                                    Wall_ItemCollect.Text = concentrated.Text;
                                                }

                                                // Floor point loads fill teal; roof point loads
                                                // below fill orange.
                                                Wall_ItemCollect.Paint = concentratepaintTeal;
                                                Wall_Concentratedcoll.Add(Wall_ItemCollect);
                                            }
                                        }


                                        if ((Context == eContext.RoofAreaConcentrated) | (Context == eContext.AllLoads))
                                        {
                                            foreach (calsavikLoads.calsavikPointLoad_RoofConcentrated concentrated in
                                                     mAllLoads.PointLoadRoofConcentratedColl)
                                            {
                                                Wall_ItemCollect = new Wall_Concentrated();
                                                Wall_ItemCollect.Pos = concentrated.Position.MidPoint;
                                                Wall_ItemCollect.IsConcentrated = true;
                                                if (Context == eContext.AllLoads)
                                                {
                                                    if (!string.IsNullOrEmpty(concentrated.Text))
                                                    {
                                                        Wall_ItemCollect.Text = concentrated.Text;
                                                    }
                                                    else
                                                    {
                                                        Wall_ItemCollect.Text = letter.ToString();
                                                    }
                                                    letter++;
                                                }
                                                else
                                                {
                                                    Wall_ItemCollect.Text = concentrated.Text;
                                                }


                                                Wall_ItemCollect.Paint = concentratepaintOrange;
                                                Wall_Concentratedcoll.Add(Wall_ItemCollect);
                                            }
                                        }

                                        // The temporary marker has no caption, so it is drawn
                                        // yellow and needs no Paint.
                                        if (mTempWallPos >= 0)
                                        {
                                            Wall_ItemCollect= new Wall_Concentrated();
                                            Wall_ItemCollect.Pos = mTempWallPos;
                                           
                                            // In the wall view it is a wall; in every other view
                                            // it is a point load.
                                            Wall_ItemCollect.IsConcentrated = (!(Context == eContext.PerpWalls));
                                            Wall_ItemCollect.Text = "";
                                            Wall_Concentratedcoll.Add(Wall_ItemCollect);
                                        }

                                        if (Wall_Concentratedcoll.Count > 0)
                                        {
                                            // Walls are drawn 2 × linestart = 90 model units wide,
                                            // centred on their position where the beam start
                                            // allows.
                                            float linestart = 45;


                                            // BeamTop − beamtop, used below, works out to
                                            // BeamSpace plus the width of "XX" at label size, and
                                            // is used directly as a y coordinate. Markers
                                            // therefore reach from that height near the top of the
                                            // bitmap down to the beam, and the dimension row from
                                            // endDimd to startDimd sits just above them.
                                            var beamtop = BeamTop - BeamSpace - labelpaint.MeasureText("XX");

                                            var endDimd = (BeamTop - beamtop)-BeamSpace-BeamSpace;
                                            var startDimd = endDimd + BeamSpace;
                                            var dimdist = (endDimd+startDimd)/2;
                                            var lengthlimiter = ((float)1 / scalex);

                                            var ccWall_Concentratedcoll = Wall_Concentratedcoll.ToArray();


                                            // Sorting by Pos is required because each dimension
                                            // runs from the previous marker's point, prevpt, to
                                            // the current one; out-of-order markers would give
                                            // negative lengths.
                                            BubbleSortWalls(ccWall_Concentratedcoll);

                                            SKPaint rectpaint;
                                            float rectpos =0;
                                            textpaint.TextSize = 15f / scalex;

                                            // Extension line at the beam start, where the
                                            // dimension chain begins.
                                            canvas.DrawLine(new SKPoint(0,  BeamTop - BeamSpace), new SKPoint(0, endDimd), paintFlange);
                                            
                                            // prevpt starts at 0, so the first dimension measures
                                            // from the beam start.
                                            var prevpt = (float)0;
                                            for (var ii = 0; ii < ccWall_Concentratedcoll.Length; ii++)
                                            {
                                              

                                                if (ccWall_Concentratedcoll[ii].IsConcentrated)
                                                {
                                                    // A point load is a vertical line down to the beam
                                                    // top with a V-shaped head. The head's arms run from
                                                    // one pixel above the beam to points 10 px to each
                                                    // side and 30 px higher.
                                                    var arrowsize =15 / scalex;
                                                    rectpos = (float)ccWall_Concentratedcoll[ii].Pos;

                                                    if (string.IsNullOrEmpty(ccWall_Concentratedcoll[ii].Text))
                                                    {
                                                        rectpaint = concentratepaintYellow;
                                                    }
                                                    else
                                                    {
                                                        rectpaint = ccWall_Concentratedcoll[ii].Paint;
                                                    }
                                                    

                                                    canvas.DrawLine(new SKPoint(rectpos, BeamTop - beamtop),
                                                        new SKPoint(rectpos, BeamTop), rectpaint);

                                                    canvas.DrawLine(new SKPoint(rectpos, BeamTop - lengthlimiter), new SKPoint(rectpos - arrowsize * 2 / 3, BeamTop - arrowsize * 2),
                                                        rectpaint);
                                                    canvas.DrawLine(new SKPoint(rectpos, BeamTop - lengthlimiter), new SKPoint(rectpos + arrowsize * 2 / 3, BeamTop - arrowsize * 2),
                                                        rectpaint);

                                                    if (!string.IsNullOrEmpty(ccWall_Concentratedcoll[ii].Text))
                                                    {
                                                        string caption = ccWall_Concentratedcoll[ii].Text;
                                                        
                                                            float adjustment;
                                                            adjustment = 3/scalex;

                                                            SKRect sze = new SKRect();
                                                        textpaint.MeasureText(caption, ref sze);

                                                        // The caption starts 3 px right of the load line and
                                                        // never left of x = 0.
                                                        float posy = rectpos + adjustment;

                                                        if (posy < 0)
                                                        {
                                                            posy = 0;
                                                        }


                                                        var pt =
                                                            new SKPoint(posy, BeamTop - (beamtop) + labelpaint.MeasureText("XW"));
                                                    

                                                        canvas.DrawText(caption, pt, textpaint);
                                                    }

                                               

                                                    // A point load's dimension is its distance from the
                                                    // previous marker's measured point.
                                                    if (drawdimensions)
                                                    {
                                                        canvas.DrawLine(new SKPoint(rectpos, endDimd), new SKPoint(rectpos, startDimd), textpaint);

                                                        var pt1 = new SKPoint(prevpt, dimdist);
                                                        var pt2 = new SKPoint(rectpos, dimdist);

                                                        var caption = (rectpos - prevpt).ToString();
                                                   
                                                            DrawCappedDimensionLine(canvas, pt1, pt2,
                                                                caption, true, false, false);
                                                        
                                                    }
                                                
                                                   
                                                    prevpt = rectpos;
                                                }
                                                else
                                                {
                                                   
                                                    // A wall glyph starts linestart before the wall
                                                    // position, clamped at 0. Example: Pos 1200 gives a
                                                    // glyph from 1155 to 1245 with a dimension to 1200,
                                                    // while Pos 30 gives 0 to 90 with a dimension to 45.
                                                    if ((float)ccWall_Concentratedcoll[ii].Pos < linestart)
                                                    {
                                                        rectpos = 0;
                                                    }
                                                    else
                                                    {
                                                        rectpos = (float)ccWall_Concentratedcoll[ii].Pos - linestart;
                                                    }

                                                    if (string.IsNullOrEmpty(ccWall_Concentratedcoll[ii].Text))
                                                    {
                                                        rectpaint = paintYellow;
                                                    }
                                                    else
                                                    {
                                                        rectpaint = ccWall_Concentratedcoll[ii].Paint;
                                                    }

                                                    // Short ticks, 20 units wide, at both top corners of
                                                    // the glyph.
                                                    canvas.DrawLine(new SKPoint(rectpos - 10, BeamTop - beamtop),
                                                        new SKPoint(rectpos + 10, BeamTop - beamtop), paintFlange);
                                                    canvas.DrawLine(new SKPoint(rectpos + linestart * 2 - 10, BeamTop - beamtop),
                                                        new SKPoint(rectpos + linestart * 2 + 10,
                                                            BeamTop - beamtop),
                                                        paintFlange);

                                                    // Wall outline: up the left side, along the top with
                                                    // a zig-zag break between 30 and 60 units in, and
                                                    // down the right side. AddPoly closes the shape,
                                                    // which is filled first and outlined second.
                                                    var arrow = new SKPath();
                                                    var arrows = new SKPoint[8];
                                                    arrows[0] = new SKPoint(rectpos, BeamTop);
                                                    arrows[1] = new SKPoint(rectpos, BeamTop - beamtop);
                                                    arrows[2] = new SKPoint(rectpos + 30, BeamTop - beamtop);
                                                    arrows[3] = new SKPoint(rectpos + 30, BeamTop - beamtop - 10);
                                                    arrows[4] = new SKPoint(rectpos + 60, BeamTop - beamtop + 10);
                                                    arrows[5] = new SKPoint(rectpos + 60, BeamTop - beamtop);
                                                    arrows[6] = new SKPoint(rectpos + linestart * 2,
                                                        BeamTop - beamtop);
                                                    arrows[7] = new SKPoint(rectpos + linestart * 2, BeamTop);
                                                    arrow.AddPoly(arrows);

                                                 
                                                    canvas.DrawPath(arrow, rectpaint);
                                                    canvas.DrawPath(arrow, paintFlange);


                                                    // Two diagonals and a line linestart above the beam
                                                    // form a boxed cross at the foot of the wall.
                                                    canvas.DrawLine(new SKPoint(rectpos, BeamTop),
                                                        new SKPoint(rectpos + linestart * 2, BeamTop - linestart),
                                                        paintFlange);
                                                    canvas.DrawLine(new SKPoint(rectpos, BeamTop - linestart),
                                                        new SKPoint(rectpos + linestart * 2, BeamTop),
                                                        paintFlange);
                                                    canvas.DrawLine(new SKPoint(rectpos, BeamTop - linestart),
                                                        new SKPoint(rectpos + linestart * 2, BeamTop - linestart),
                                                        paintFlange);


                                                    // Wall captions read "Wall " followed by the text,
                                                    // written upward just left of the glyph.
                                                    if (!string.IsNullOrEmpty(ccWall_Concentratedcoll[ii].Text))
                                                    {
                                                        string caption =
                                                            "Wall " + ccWall_Concentratedcoll[ii].Text;
                                                        SKRect sze=new SKRect();
                                                        textpaint.MeasureText(caption, ref sze);

                                                        var posy = rectpos-textpaint.MeasureText("XX");

                                                        var pt = new SKPoint(posy, BeamTop - beamtop);

                                                        DrawVerticalText(canvas, caption, textpaint, pt, true);
                                                    }


                                                
                                                    // A wall is measured at its centre line, rectpos +
                                                    // linestart, which equals Pos unless the glyph was
                                                    // clamped at 0.
                                                    if (drawdimensions)
                                                    {
                                                        canvas.DrawLine(new SKPoint(rectpos + linestart, endDimd),
                                                            new SKPoint(rectpos + linestart, startDimd), paintFlange);

                                                        var pt1 = new SKPoint(prevpt, dimdist);

                                                        var pt2 = new SKPoint(rectpos + linestart,
                                                            dimdist);
                                                            var caption = (rectpos + linestart - prevpt).ToString();
                                                            DrawCappedDimensionLine(canvas, pt1, pt2,
                                                                caption, true, false, false);
                                                    
                                                    }
                                                    
                                                    prevpt = rectpos + linestart;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts markers by Pos in ascending order, in place, by comparing each slot with every later
    /// one and swapping when the later one is smaller. An empty or single-item array is left as it
    /// is.
    /// </summary>
    internal static void BubbleSortWalls(Wall_Concentrated[] array)
    {
        for (int n = 0; (n <= (array.Length - 2)); ++n)
        {
            for (int i = (n + 1); (i <= (array.Length - 1)); ++i)
            {
                if ((array[n].Pos > array[i].Pos))
                {
                    Wall_Concentrated temp = array[n];
                    array[n] = array[i];
                    array[i] = temp;
                }
            }
        }
    }


    private void DrawCappedDimensionLine(SKCanvas canvas,
        SKPoint skp1, SKPoint skp2, string text = "", bool textaboveline = true,
        bool drawrightnotch = false, bool drawleftnotch = false, bool textwhite = false)
    {
        // Forwards to the full overload with slash caps at both ends; the full overload's single
        // notch switch receives drawrightnotch.
        DrawCappedDimensionLine(canvas, skp1, skp2, eDimensionCaps.slash, eDimensionCaps.slash, text, textaboveline,
            drawrightnotch, textwhite);
    }


	//Used to draw line with slash or circle at end
    private void DrawCappedDimensionLine(SKCanvas canvas,
        SKPoint skp1, SKPoint skp2, eDimensionCaps Startcap, eDimensionCaps endcap, string text = "",
        bool textaboveline = true,
        bool drawrightnotch = false, bool textwhite = false)
    {
        using (var paintBlack = new SKPaint())
        {
            paintBlack.Style = SKPaintStyle.StrokeAndFill;
            paintBlack.Color = SKColors.Black;
            paintBlack.StrokeWidth = (1f / scalex);

            using (var pnt = new SKPaint())
            {
                pnt.Style = SKPaintStyle.StrokeAndFill;
                pnt.Color = SKColors.Black;
                pnt.StrokeWidth = (1f / scalex);


                using (var paintLineColor = new SKPaint())
                {
                    paintLineColor.Style = SKPaintStyle.StrokeAndFill;
                    paintLineColor.Color = SKColors.DarkGray;
                    paintLineColor.StrokeWidth = (1.1f / scalex);


                    using (var paintTextColor = new SKPaint())
                    {
                        paintTextColor.Style = SKPaintStyle.Fill;
                        paintTextColor.TextSize = 12f / scalex;
                        paintTextColor.Typeface = SKTypeface.FromFamilyName("arial");

                        if (textwhite) paintTextColor.Color = SKColors.White;
                        else paintTextColor.Color = SKColors.Black;

                        paintTextColor.TextSize = 12f / scalex;


                        canvas.DrawLine(skp1, skp2, paintLineColor);

                        if (drawrightnotch)
                        {
                            canvas.DrawLine(new SKPoint(skp1.X, skp1.Y - BeamTail / 2),
                                new SKPoint(skp1.X, skp1.Y + BeamTail / 2), paintLineColor); //left notch
                        }

                        if (drawrightnotch)
                        {
                            canvas.DrawLine(new SKPoint(skp2.X, skp2.Y - BeamTail / 2),
                                new SKPoint(skp2.X, skp2.Y + BeamTail / 2), paintLineColor); //right notch
                        }

                        if (Startcap == eDimensionCaps.slash)
                        {
                            DrawSlash(canvas, skp1, false);
                        }
                        else
                        {
                            DrawCircle(canvas, skp1);
                        }

                        if (endcap == eDimensionCaps.slash)
                        {
                            DrawSlash(canvas, skp2, false);
                        }
                        else
                        {
                            DrawCircle(canvas, skp2);
                        }


                        if (!string.IsNullOrEmpty(text))
                        {
                            // The caption baseline is one gap above the first point's y, or one
                            // text height plus one gap below it when textaboveline is false. Only
                            // skp1's y is used, so both points are expected to share a y.
                            var space = -BeamSpace;

                            if (!textaboveline)
                            {
                                space = paintTextColor.TextSize + BeamSpace;
                            }

                            var middle =
                                new SKPoint((skp1.X + skp2.X) / 2 - paintTextColor.MeasureText(text) / 2,
                                    skp1.Y + space);
                            canvas.DrawText(text, middle, paintTextColor);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grey dot of 2 px radius used as a circle cap.
    /// </summary>
    private void DrawCircle(SKCanvas canvas, SKPoint skp)
    {
        using (var pnt = new SKPaint())
        {
            pnt.Style = SKPaintStyle.Fill;
            pnt.Typeface = SKTypeface.FromFamilyName("arial");
            pnt.Color = SKColors.Gray;


            canvas.DrawCircle(skp, (2f / scalex), pnt);
        }
    }

    /// <summary>
    /// Slash cap: a grey diagonal from 4 px right and 8 px up of the point to 4 px left and 8 px
    /// down.
    /// </summary>
    private void DrawSlash(SKCanvas canvas, SKPoint skp, bool rightarrow = false)
    {
        var sz = 8f / scalex;
        var skpsh = new SKPoint(skp.X + sz / 2, skp.Y - sz);
        var skpsh1 = new SKPoint(skp.X - sz / 2, skp.Y + sz);

        using (var paint = new SKPaint())
        {
            paint.Style = SKPaintStyle.Fill;
            paint.Color = SKColors.Gray;
            paint.StrokeWidth = StrokeWidth;
            canvas.DrawLine(skpsh, skpsh1, paint);
        }
    }

    /// <summary>
    /// Filled grey triangle with its tip at skp and its base 20 px away and about 13 px tall. The
    /// base lies to the right, so the tip points left, unless rightarrow is set.
    /// </summary>
    void DrawArrow(SKCanvas canvas, SKPoint skp, bool rightarrow = false)
    {
        var yy = 1f;
        if (rightarrow)
        {
            yy = -1;
        }

        var sz = 20/ scalex;
        var path = new SKPath();
        var vertices = new SKPoint[3];
        vertices[0] = skp;
        vertices[1] = new SKPoint(skp.X + sz * yy, skp.Y - (sz / 3));
        vertices[2] = new SKPoint(skp.X + sz * yy, skp.Y + (sz / 3));
        path.AddPoly(vertices);

        using (var paint = new SKPaint())
        {
            paint.Style = SKPaintStyle.Fill;
            paint.Color = SKColors.Gray;

            canvas.DrawPath(path, paint);
        }
    }

    /// <summary>
    /// Writes text reading upward from a point. The point is moved down by the text width, so the
    /// rotated text ends near the original y, and moved right by 1.5 text heights or left by half a
    /// text height. Example: for a width of 40 and a height of 10 with RightOfPoint true, the text
    /// runs from (x + 15, y + 40) up to about y. RotationPt is a struct copy, so the caller's point
    /// is unchanged.
    /// </summary>
    void DrawVerticalText(SKCanvas canvas, string text, SKPaint thePaint, SKPoint RotationPt, bool RightOfPoint)
    {
        SKRect textBounds = new SKRect();
        thePaint.MeasureText(text, ref textBounds);

        if (RightOfPoint)
        {
            RotationPt.X = RotationPt.X + (textBounds.Height * 1.5f);
            RotationPt.Y = RotationPt.Y + textBounds.Width;
        }
        else //Left of point
        {
            RotationPt.X = RotationPt.X - (textBounds.Height / 2.0f);
            RotationPt.Y = RotationPt.Y + textBounds.Width;
        }

        // The canvas is rotated back by the same angle about the same point, so drawing after this
        // call is unaffected.
        canvas.RotateDegrees(-90, RotationPt.X, RotationPt.Y);
        canvas.DrawText(text, RotationPt, thePaint);
        canvas.RotateDegrees(90, RotationPt.X, RotationPt.Y);
    }

    /// <summary>
    /// Paint handler: it stores the surface, redraws the bitmap only when the surface size differs
    /// from the saved one, and otherwise just copies the cached bitmap to the screen. The Rebuild
    /// methods only redraw the bitmap, so their result shows at the next paint.
    /// </summary>
    protected void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {
        try
        {
            info = args.Info;

            surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            if (!mSaveSize.Width.Equals3DigitPrecision(info.Width) || !mSaveSize.Height.Equals3DigitPrecision(info.Height))
            {
                //rebuild bitmap
                saveBitmap = new SKBitmap(info.Width, info.Height, false);

                // The new bitmap is drawn with no brackets setting, so the Brackets view shows
                // both end supports and both brackets until the next Rebuild call.
                DoRebuild(null);
                mSaveSize.Width = info.Width;
                mSaveSize.Height = info.Height;

                if (ForceReDraw != null)
                {
                    ForceReDraw(this, new EventArgs());
                }
            }

            // infoset becomes true only after a paint, which lets Rebuild(HoleModel) draw from
            // then on.
            infoset = true;
            canvas.Clear();
            canvas.DrawBitmap(saveBitmap, 0, 0);
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex,"OnCanvasViewPaintSurface");
        }
    }

    /// <summary>
    /// Redraws the bitmap for the current Context and returns it encoded as PNG. It returns null if
    /// the view has not been painted yet or if drawing or encoding throws.
    /// </summary>
    public byte[] GetImageBytes()
    {
        try
        {
            Rebuild();
            if (saveBitmap != null)
            {
                // PeekPixels gives a pixmap over the bitmap's pixels; the encoded data is copied
                // into a managed array before both are disposed.
                using (var ms = saveBitmap.PeekPixels())
                {
                    using var data = ms.Encode(SKEncodedImageFormat.Png, 100);

                    var arr = data.ToArray();

                    return arr;
                }
            }
        }
        catch (Exception ex)
        {
            Globals.HandleException(ex,"GetImageBytes");
            return null;
        }

        return null;
    }
}
