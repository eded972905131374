/*
 * Drives one native preview process and keeps the developed result as a drawable Bitmap, plus an
 * HDR image object when HDR output is kept. CreatePreviewImage reads the view geometry from
 * DevelopmentParameter, writes the recomputed rectangles back, and records them in a native
 * snapshot. It then develops either just the strips uncovered by a small scroll or the whole view.
 * Native callbacks enter through PreviewProcessEvent and run one at a time on a dedicated worker.
 * A finished image is checked against a fresh snapshot on a dispatcher before it replaces the
 * cached preview and the notification events are raised. Recipe and property writes go to
 * ParentImage when there is one; locks guard the cached bitmap, the HDR object, the create counter
 * and the original image rectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Threading;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Dsf.Event;
using Selnevel.Dpp.Dsf.HDR;
using Selnevel.Dpp.Dsf.Utility;
using static Selnevel.Dpp.Dsf.DPPMWare;

namespace Selnevel.Dpp.Dsf.Image.Preview
{
	/// <summary>
	/// The constructor registers the instance with DSF and starts the event worker at once, so
	/// every instance must be disposed to stop that worker and unregister. No native handle exists
	/// until SetPreviewProcessHandle or CopyPreviewProcess supplies one.
	/// </summary>
	public class DSFPreviewProcess : DSFProcessObject
	{
		/// <summary>
		/// Incremented under LatestCreateIDLock for each full develop, and the new value goes to
		/// the native call as task context. Event 1 clears isPropertyChanging only when its
		/// inTaskContext equals this value, so a result from an older request leaves the flag set.
		/// </summary>
		public int LatestCreateID { get; protected set; }

		public DSFImage ParentImage { get; private set; }

		/// <summary>
		/// Polls the manual-reset event with a zero timeout, so this becomes true as soon as
		/// Dispose begins, before the worker thread has stopped. The callback path and the
		/// validation wait loop check it to abandon work.
		/// </summary>
		public bool IsDisposing
		{
			get
			{
				return this.disposingEvent.WaitOne(0);
			}
		}

		/// <summary>
		/// Backed by a static field, so setting it on any instance changes it for all instances.
		/// GetPartialImage only crops when the value is 2 or 3.
		/// </summary>
		public uint layoutType
		{
			get
			{
				return DSFPreviewProcess._layoutType;
			}
			set
			{
				DSFPreviewProcess._layoutType = value;
			}
		}

		/// <summary>
		/// Read only by GetPartialImage: index 0 takes the second half of the split (the lower half
		/// for layout 2, the right half for layout 3), and any other index keeps the origin at 0,0
		/// and takes the first half.
		/// </summary>
		public uint previewIndex { get; set; }

		public bool IsHDRSupport
		{
			get
			{
				return this.isHDRSupport;
			}
			set
			{
				this.isHDRSupport = value;
			}
		}

		public DSFPreviewProcessType ProcessType
		{
			get
			{
				return this.processType;
			}
			set
			{
				this.processType = value;
				// The native process is told on every assignment, including a repeated value. Code
				// in this class reads the processType field directly rather than asking the native
				// side.
				DppMWSetPreviewProcessType(this.procHandle, (DppPreviewProcessType)this.processType);
			}
		}

		public bool EnableCache
		{
			get
			{
				return this.enableCache;
			}
			set
			{
				this.enableCache = value;
				// Like ProcessType, each assignment is passed straight to the native process, and
				// the field only mirrors the last value set.
				DppMWEnablePreviewImageCache(this.procHandle, this.enableCache);
			}
		}

		public DSFPreviewDevelopParam DevelopmentParameter { get; set; }

		public bool IsBeforeEdit { get; set; }

		/// <summary>
		/// Monitor.Enter with a lockTaken flag behaves like a lock statement; the lock is needed
		/// because the worker thread replaces previewImage.
		/// </summary>
		public bool HasPreview
		{
			get
			{
				bool lockTaken = false;
				bool result;
				try
				{
					Monitor.Enter(this.previewImageLock, ref lockTaken);
					result = (this.previewImage != null);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.previewImageLock);
					}
				}
				return result;
			}
		}

		public Size PreviewSize
		{
			get
			{
				bool lockTaken = false;
				Size result;
				try
				{
					Monitor.Enter(this.previewImageLock, ref lockTaken);
					if (this.previewImage != null)
					{
						// When zoomed with a padding side, the reported size is the DstSize
						// recorded by UpdateDevelopParameterPreviewImageArea, not the size of the
						// cached bitmap; in every other case, including fit view, it is the
						// bitmap's own size.
						if (this.DevelopmentParameter != null && !this.DevelopmentParameter.PreviewImageFit && this.DevelopmentParameter.PaddingType != DPPSplitPaddingType.None)
						{
							result = this.DevelopmentParameter.DstSize.ConvertToSize();
						}
						else
						{
							result = this.previewImage.Size;
						}
					}
					else
					{
						result = Size.Empty;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.previewImageLock);
					}
				}
				return result;
			}
		}

		public DppObjectEventHandler PreviewEventHandler { get; private set; }

		/// <summary>
		/// Asks the native side through GetImageFileType on each read. If that fails the value may
		/// stay Invalid, and the error code is discarded.
		/// </summary>
		public override DSFFileType FileType
		{
			get
			{
				DSFFileType result = DSFFileType.Invalid;
				this.GetImageFileType(out result);
				return result;
			}
		}

		/// <summary>
		/// Written on the worker thread by SetOriginalImageArea when events 1 and 12 arrive, and
		/// read from other threads, so both accessors take originalImageRectLock.
		/// </summary>
		public Rectangle OriginalImageRect
		{
			get
			{
				Rectangle result;
				lock (this.originalImageRectLock)
				{
					result = this.originalImageRect;
				}
				return result;
			}
			set
			{
				lock (this.originalImageRectLock)
				{
					this.originalImageRect = value;
				}
			}
		}

		/// <summary>
		/// CreatePreviewImage skips developing and returns 2 when this returns false. With several
		/// subscribers, the multicast Func yields only the last handler's result.
		/// </summary>
		public event Func<bool> IsPreviewVisible;

		/// <summary>
		/// image may be null, as CopyPreviewProcess passes. The recipe and property overrides then
		/// act on this object's own base implementation instead of forwarding.
		/// </summary>
		public DSFPreviewProcess(DSFImage image)
		{
			this.ParentImage = image;
			this.LatestCreateID = 0;
			this.processType = DSFPreviewProcessType.Normal;
			// Combining with the still-null property yields just the new delegate. Keeping it in a
			// property holds a reference to the callback that is handed to native code.
			this.PreviewEventHandler = (DppObjectEventHandler)Delegate.Combine(this.PreviewEventHandler, new DppObjectEventHandler(this.PreviewProcessEvent));
			this.dispatcherObject = new DSFDispatcherObject();
			this.EventPreviewPropertyChanged = new DSFEventRequestNotify<ulong>();
			this.EventPreviewReadyProperty = new DSFEventRequestNotify<ulong>();
			this.EventPreviewImageChanged = new DSFEventRequestNotify<ulong>();
			this.EventPreviewReadyImage = new DSFEventRequestNotify<DSFDevelopQuality, bool>();
			this.EventPreviewReadyImageEX = new DSFEventRequestNotify();
			this.EventPreviewSetScrollImageEX = new DSFEventRequestNotify();
			this.EventUpdateIsHDRSupport = new DSFEventRequestNotify();
			this.EventPreviewSetupCompleted = new DSFEventRequestNotify();
			this.EventPreviewSetScrollImage = new DSFEventRequestNotify<DSFDevelopQuality, Bitmap, Bitmap>();
			// Registration with DSF happens before the worker starts; Dispose undoes both,
			// stopping the worker before removing the registration.
			DSF.AddPreviewProcess(this, string.Empty);
			this.previewProcessEventExecuteThread.Start();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!this.disposed)
				{
					if (disposing)
					{
						// Signalled first so any queued callback or validation loop sees
						// IsDisposing and returns before the worker is ended and the handles and
						// bitmaps go away.
						this.disposingEvent.Set();
						this.previewProcessEventExecuteThread.End(true);
						DSF.RemovePreviewProcess(this);
						// Passing IntPtr.Zero makes PreviewCreateImage dispose the cached bitmap
						// and the HDR image object without creating replacements.
						this.PreviewCreateImage(IntPtr.Zero);
						this.ParentImage = null;
					}
					this.disposed = true;
				}
			}
			finally
			{
				// The base class is disposed and the worker and event are released in finally
				// blocks, so they run even if an earlier step throws. The null checks keep a
				// second Dispose call from touching them again.
				base.Dispose(disposing);
				if (disposing)
				{
					if (this.previewProcessEventExecuteThread != null)
					{
						this.previewProcessEventExecuteThread.Dispose();
						this.previewProcessEventExecuteThread = null;
					}
					if (this.disposingEvent != null)
					{
						this.disposingEvent.Dispose();
						this.disposingEvent = null;
					}
				}
			}
		}

		/// <summary>
		/// Only stores the handle; any handle stored earlier is overwritten without being released
		/// here.
		/// </summary>
		public void SetPreviewProcessHandle(IntPtr previewProcessHandle)
		{
			this.procHandle = previewProcessHandle;
		}

		/// <summary>
		/// Creates an unparented instance whose event handler is bound to the native copy, so
		/// callbacks for the copy reach the new object. On failure the new instance is disposed and
		/// the out value is null.
		/// </summary>
		public uint CopyPreviewProcess(out DSFPreviewProcess previewProcess)
		{
			previewProcess = new DSFPreviewProcess(null);
			IntPtr newProcHandle;
			uint err = DppMWCopyPreviewProcess(this.procHandle, previewProcess.PreviewEventHandler, IntPtr.Zero, out newProcHandle);
			uint result;
			if (IsError(err))
			{
				previewProcess.Dispose();
				previewProcess = null;
				result = err;
			}
			else
			{
				previewProcess.procHandle = newProcHandle;
				previewProcess.IsBeforeEdit = true;
				// The copy has no parent image, so the recipe overrides in this class act on the
				// copy itself. The copy therefore starts from the captured recipe and is flagged
				// IsBeforeEdit.
				previewProcess.RevertRecipeToCaptured();
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Returns 0 both when a develop finished and when the result is expected later or a
		/// placeholder was cached. Callers learn about new pixels through the EventPreview*
		/// requests, not through the return value.
		/// </summary>
		public uint CreatePreviewImage()
		{
			if (this.IsPreviewVisible != null && !this.IsPreviewVisible())
			{
				return 2u;
			}
			// Both a native handle and a develop parameter are required because every later step
			// reads DevelopmentParameter.
			if (this.procHandle == IntPtr.Zero || this.DevelopmentParameter == null)
			{
				return DPP_ERR_INVALID_HANDLE;
			}
			IntPtr image = IntPtr.Zero;
			IntPtr snapshot = IntPtr.Zero;
			try
			{
				uint err = 2u;
				// The placeholder size is the preview image size, or the whole preview area when
				// that size is empty. It is saved so PreviewCacheInvalidImage(0, 0) can draw a
				// placeholder of the right size later.
				Size size = this.DevelopmentParameter.PreviewImageRect.Size.IsEmpty ? this.DevelopmentParameter.PreviewAreaSize : this.DevelopmentParameter.PreviewImageRect.Size;
				this.InvalidImageSize = size;
				// Must run before CreateSnapshot and the Calc methods, because they read the
				// ViewRect, SrcRect and DstSize that this writes back into DevelopmentParameter.
				err = this.UpdateDevelopParameterPreviewImageArea();
				// For a supported, valid image an empty PreviewImageRect means nothing is visible
				// to develop, so the method stops and returns the result of the geometry update,
				// which may be 0.
				if (this.DevelopmentParameter.PreviewImageRect.IsEmpty && this.IsSupportedFile && !this.IsInvalidImage)
				{
					return err;
				}
				// The snapshot is released in the outer finally even if a later step fails.
				err = this.CreateSnapshot(out snapshot);
				if (IsError(err))
				{
					return err;
				}
				DppRect unpaddedViewScrollSrcDst = this.CalcUnpaddedViewScrollSrcDst(this.DevelopmentParameter);
				// In zoomed view, and for unsupported or movie files, the view rectangle is
				// clamped to the scaled image bounds so the native develop is not asked for area
				// outside the image.
				if (!this.DevelopmentParameter.PreviewImageFit || !this.IsSupportedFile || this.IsMovieFile)
				{
					unpaddedViewScrollSrcDst = this.CorrectViewScrollSrcRect(unpaddedViewScrollSrcDst);
				}
				Size scrollDistance = default(Size);
				bool fullRedraw = true;
				// A scroll develops only the newly exposed strips unless the scroll is at least as
				// large as the view on either axis, or a property change is still pending.
				// Example: a view of 800x600 scrolled by (-30, 0) gives a distance of 30x0, so a
				// partial redraw is possible.
				if (this.DevelopmentParameter.PreviewAction == DSFPreviewActionType.Scroll)
				{
					scrollDistance = new Size(Math.Abs(this.DevelopmentParameter.OffsetScroll.X), Math.Abs(this.DevelopmentParameter.OffsetScroll.Y));
					fullRedraw = (scrollDistance.Width >= unpaddedViewScrollSrcDst.size.width || scrollDistance.Height >= unpaddedViewScrollSrcDst.size.height || this.isPropertyChanging);
				}
				bool isPartialScroll = false;
				if (!fullRedraw)
				{
					uint? hdrProcessMode = this.HDRProcessMode;
					// Strip developing is used only outside HDR process mode, for non-HEIF files,
					// and not for CopyStamp or Brush; otherwise the whole view is developed below.
					isPartialScroll = (hdrProcessMode.GetValueOrDefault() != (uint)DppHDRProcessMode.HDR || hdrProcessMode == null) && !base.IsHeifFile && this.ProcessType != DSFPreviewProcessType.CopyStamp && this.ProcessType != DSFPreviewProcessType.Brush;
				}
				if (isPartialScroll)
				{
					Bitmap dxBitmap = null;
					Bitmap dyBitmap = null;
					IntPtr dxImage = IntPtr.Zero;
					IntPtr dyImage = IntPtr.Zero;
					try
					{
						if (scrollDistance.Height != 0)
						{
							// Horizontal strip for the vertical scroll. Example: view at (100,200)
							// size 800x600, OffsetScroll (-30,40): X<0 moves x to 130, Y>0 moves y
							// to 200+600-40=760, width becomes 770 and height 40. The strip skips
							// the 30-pixel column that the vertical strip covers.
							DppRect dyViewRect = unpaddedViewScrollSrcDst;
							if (this.DevelopmentParameter.OffsetScroll.X < 0)
							{
								dyViewRect.point.x += scrollDistance.Width;
							}
							if (this.DevelopmentParameter.OffsetScroll.Y > 0)
							{
								dyViewRect.point.y += dyViewRect.size.height - scrollDistance.Height;
							}
							dyViewRect.size.width -= scrollDistance.Width;
							dyViewRect.size.height = scrollDistance.Height;
							// Strip develops pass no task context, unlike the full develop, so
							// event 1 results for them never match LatestCreateID.
							err = DppMWProcessPreviewImageEx(this.procHandle, dyViewRect, (DppPreviewProcessAction)this.DevelopmentParameter.PreviewAction, 0, IntPtr.Zero, snapshot, out dyImage);
							if (IsError(err))
							{
								return err;
							}
						}
						// Vertical strip, full view height. In the same example X<0 leaves x at
						// 100 and the width becomes 30, so the strip sits on the left edge; a
						// positive X places it on the right edge.
						if (scrollDistance.Width != 0)
						{
							DppRect dxViewRect = unpaddedViewScrollSrcDst;
							if (this.DevelopmentParameter.OffsetScroll.X > 0)
							{
								dxViewRect.point.x += dxViewRect.size.width - scrollDistance.Width;
							}
							dxViewRect.size.width = scrollDistance.Width;
							err = DppMWProcessPreviewImageEx(this.procHandle, dxViewRect, (DppPreviewProcessAction)this.DevelopmentParameter.PreviewAction, 0, IntPtr.Zero, snapshot, out dxImage);
							if (IsError(err))
							{
								return err;
							}
						}
						// Both strip develops already return on error, so this branch is reached
						// only if err was still an error from an earlier step.
						if (IsError(err))
						{
							this.PreviewCacheInvalidImage(0, 0);
							this.EventPreviewReadyImage.Request(DSFDevelopQuality.High, true);
							return err;
						}
						// Each strip goes through the same warning-colour and colour-profile
						// processing as a full preview. A zero strip image leaves its bitmap null,
						// and that null is passed on in the event.
						this.PreviewCreateBitmap(dxImage, out dxBitmap);
						this.PreviewCreateBitmap(dyImage, out dyBitmap);
						// Arguments go in the order quality, horizontal strip, vertical strip.
						// image is still IntPtr.Zero on this path, so GetImageDevelopQuality
						// reports High.
						this.EventPreviewSetScrollImage.Request(this.GetImageDevelopQuality(image), dyBitmap, dxBitmap);
						this.EventPreviewSetScrollImageEX.Request();
						return 0u;
					}
					finally
					{
						// Both bitmaps and both native strip images are disposed when this block
						// exits, right after the two events have been requested.
						if (dyBitmap != null)
						{
							dyBitmap.Dispose();
							dyBitmap = null;
						}
						if (dxBitmap != null)
						{
							dxBitmap.Dispose();
							dxBitmap = null;
						}
						if (dxImage != IntPtr.Zero)
						{
							DppMWRelease(dxImage);
							dxImage = IntPtr.Zero;
						}
						if (dyImage != IntPtr.Zero)
						{
							DppMWRelease(dyImage);
							dyImage = IntPtr.Zero;
						}
					}
				}
				// Only full develops take a new create ID. The pending flag is raised here, except
				// for ScrollEnd, and lowered when a matching result is cached, either at the end
				// of this method or in event 1.
				int createID = 0;
				lock (this.LatestCreateIDLock)
				{
					this.LatestCreateID++;
					createID = this.LatestCreateID;
					if (this.DevelopmentParameter.PreviewAction != DSFPreviewActionType.ScrollEnd)
					{
						this.isPropertyChanging = true;
					}
				}
				DppRect inViewRect = unpaddedViewScrollSrcDst;
				// CopyStamp and Brush develop with explicit source, view and destination values,
				// clamped to the image rectangle stored under property 196864.
				if (this.ProcessType == DSFPreviewProcessType.CopyStamp || this.ProcessType == DSFPreviewProcessType.Brush)
				{
					Tuple<DppRect, DppRect, DppSize> viewSrcDst = this.CalcUnpaddedViewSrcDst(this.DevelopmentParameter);
					viewSrcDst = this.CorrectViewSrcRect(viewSrcDst);
					DppSize dstSize = viewSrcDst.Item3;
					// When zoomed, the destination is the source size times the zoom ratio.
					// Example: a 400x300 source at ratio 0.5 gives a 200x150 destination.
					if (!this.DevelopmentParameter.PreviewImageFit)
					{
						dstSize.width = (int)((float)viewSrcDst.Item1.size.width * this.DevelopmentParameter.PreviewImageRatio);
						dstSize.height = (int)((float)viewSrcDst.Item1.size.height * this.DevelopmentParameter.PreviewImageRatio);
					}
					err = DppMWProcessPreviewImage(this.procHandle, viewSrcDst.Item1, viewSrcDst.Item2, dstSize, (DppPreviewProcessAction)this.DevelopmentParameter.PreviewAction, 0, IntPtr.Zero, snapshot, out image);
				}
				else
				{
					// createID travels as the task context and is compared in PreviewProcessEvent
					// with LatestCreateID before isPropertyChanging is cleared.
					err = DppMWProcessPreviewImageEx(this.procHandle, inViewRect, (DppPreviewProcessAction)this.DevelopmentParameter.PreviewAction, 0, new IntPtr(createID), snapshot, out image);
				}
				if (IsError(err))
				{
					return err;
				}
				// A returned image is cached and announced at once with the second event argument
				// false. A zero image with no error caches the invalid-image placeholder instead.
				if (image != IntPtr.Zero)
				{
					// Navigator previews skip AF frame and crop information; other types read it
					// from the same snapshot used for this develop.
					if (this.processType != DSFPreviewProcessType.Navigator)
					{
						List<DSFAFFrameInfo> afFrameInfoList = new List<DSFAFFrameInfo>();
						DSFUserSetImageCropInfo userSetCropInfo = new DSFUserSetImageCropInfo();
						err = DSFUtility.GetAFFrameInfoAndUserSetCropInfoFromSnapshot(snapshot, false, out afFrameInfoList, out userSetCropInfo);
						if (IsError(err))
						{
							return err;
						}
						this.SetAFFrameInfo(afFrameInfoList);
						this.SetUserSetImageCropInfo(userSetCropInfo);
					}
					// Cleared before caching, so the next scroll may use strip developing again.
					this.isPropertyChanging = false;
					this.PreviewCreateImage(image);
					this.EventPreviewReadyImage.Request(this.GetImageDevelopQuality(image), false);
					this.EventPreviewReadyImageEX.Request();
				}
				else
				{
					this.PreviewCacheInvalidImage(0, 0);
					this.EventPreviewReadyImage.Request(DSFDevelopQuality.High, true);
				}
			}
			finally
			{
				// Native images and snapshots are reference counted, and this method owns one
				// reference to each, released on every path including the early returns.
				if (image != IntPtr.Zero)
				{
					DppMWRelease(image);
					image = IntPtr.Zero;
				}
				if (snapshot != IntPtr.Zero)
				{
					DppMWRelease(snapshot);
					snapshot = IntPtr.Zero;
				}
			}
			return 0u;
		}

		/// <summary>
		/// Converts padded, zoomed preview geometry into image pixels: the preview rectangle is
		/// clipped to what is visible in the padded area and divided by the zoom ratio. The source
		/// and view results are the same rectangle, and the destination is the visible size.
		/// </summary>
		private Tuple<DppRect, DppRect, DppSize> CalcUnpaddedViewSrcDst(DSFPreviewDevelopParam p)
		{
			Tuple<DppRect, DppRect, DppSize> result;
			if (p == null)
			{
				result = Tuple.Create<DppRect, DppRect, DppSize>(default(DppRect), default(DppRect), default(DppSize));
			}
			else
			{
				// The padded branch is used only when zoomed with a padding side; otherwise the
				// values from UpdateDevelopParameterPreviewImageArea are returned unchanged.
				if (!p.PreviewImageFit && p.PaddingType != DPPSplitPaddingType.None)
				{
					// The image is centred in the padded area. Example: a padded width of 1200
					// with a display width of 1000 gives offsetX = ceil(200/2) = 100, then the
					// image is shifted by how far the preview image rectangle sits from the
					// display rectangle.
					Size padded = p.PreviewAreaSize.Padded(p.PaddingType, p.PaddingSize);
					int offsetX = (int)Math.Ceiling((double)(((float)padded.Width - p.PreviewDisplayRect.Width) / 2f));
					int offsetY = (int)Math.Ceiling((double)(((float)padded.Height - p.PreviewDisplayRect.Height) / 2f));
					Rectangle imageRect = new Rectangle(offsetX, offsetY, p.PreviewImageRect.Width, p.PreviewImageRect.Height);
					imageRect.Offset(p.PreviewImageRect.X - p.PreviewDisplayRect.X, p.PreviewImageRect.Y - p.PreviewDisplayRect.Y);
					// The visible area is the preview area moved past the padding for Top and Left
					// padding. For Right and Bottom padding the padding lies beyond the area, so
					// no offset is needed.
					Rectangle visibleArea = new Rectangle(Point.Empty, p.PreviewAreaSize);
					DPPSplitPaddingType paddingType = p.PaddingType;
					if (paddingType != DPPSplitPaddingType.Top)
					{
						if (paddingType == DPPSplitPaddingType.Left)
						{
							visibleArea.Offset(p.PaddingSize, 0);
						}
					}
					else
					{
						visibleArea.Offset(0, p.PaddingSize);
					}
					Rectangle visibleImageRect = Rectangle.Intersect(visibleArea, imageRect);
					Rectangle clippedRect = p.PreviewImageRect;
					paddingType = p.PaddingType;
					// The hidden part is cut from the padded side. Example: width 1000 with 700
					// visible under Left padding moves X by 300 and keeps a width of 700, so the
					// right-hand part stays; Right padding keeps X and trims the width to 700.
					switch (paddingType)
					{
					case DPPSplitPaddingType.Top:
						clippedRect.Y += clippedRect.Height - visibleImageRect.Height;
						clippedRect.Height = visibleImageRect.Height;
						break;
					case DPPSplitPaddingType.Left:
						clippedRect.X += clippedRect.Width - visibleImageRect.Width;
						clippedRect.Width = visibleImageRect.Width;
						break;
					case DPPSplitPaddingType.Right:
						clippedRect.Width = visibleImageRect.Width;
						break;
					case DPPSplitPaddingType.Bottom:
						clippedRect.Height = visibleImageRect.Height;
						break;
					}
					// Scaled back to image pixels by dividing by the ratio and truncating.
					// Example: a clipped width of 700 at ratio 0.5 becomes 1400.
					Rectangle srcRect = new Rectangle((int)((float)clippedRect.X / p.PreviewImageRatio), (int)((float)clippedRect.Y / p.PreviewImageRatio), (int)((float)clippedRect.Width / p.PreviewImageRatio), (int)((float)clippedRect.Height / p.PreviewImageRatio));
					result = Tuple.Create<DppRect, DppRect, DppSize>(srcRect.ConvertToDppRect(), srcRect.ConvertToDppRect(), visibleImageRect.Size.ConvertToDppSize());
				}
				else
				{
					result = Tuple.Create<DppRect, DppRect, DppSize>(p.ViewRect, p.SrcRect, p.DstSize);
				}
			}
			return result;
		}

		/// <summary>
		/// Same clipping as CalcUnpaddedViewSrcDst but left in zoomed preview pixels, as strip
		/// developing needs. Fit view, unsupported and movie files use a rectangle at the origin
		/// sized to DstSize.
		/// </summary>
		protected DppRect CalcUnpaddedViewScrollSrcDst(DSFPreviewDevelopParam p)
		{
			DppRect result;
			if (p == null)
			{
				result = default(DppRect);
			}
			else if (p.PreviewImageFit || !this.IsSupportedFile || this.IsMovieFile)
			{
				result = new DppRect
				{
					size = p.DstSize
				};
			}
			else
			{
				// Without padding, the zoomed preview rectangle is used as it is.
				if (p.PaddingType != DPPSplitPaddingType.None)
				{
					Size padded = p.PreviewAreaSize.Padded(p.PaddingType, p.PaddingSize);
					int offsetX = (int)Math.Ceiling((double)(((float)padded.Width - p.PreviewDisplayRect.Width) / 2f));
					int offsetY = (int)Math.Ceiling((double)(((float)padded.Height - p.PreviewDisplayRect.Height) / 2f));
					Rectangle imageRect = new Rectangle(offsetX, offsetY, p.PreviewImageRect.Width, p.PreviewImageRect.Height);
					imageRect.Offset(p.PreviewImageRect.X - p.PreviewDisplayRect.X, p.PreviewImageRect.Y - p.PreviewDisplayRect.Y);
					Rectangle visibleArea = new Rectangle(Point.Empty, p.PreviewAreaSize);
					DPPSplitPaddingType paddingType = p.PaddingType;
					if (paddingType != DPPSplitPaddingType.Top)
					{
						if (paddingType == DPPSplitPaddingType.Left)
						{
							visibleArea.Offset(p.PaddingSize, 0);
						}
					}
					else
					{
						visibleArea.Offset(0, p.PaddingSize);
					}
					Rectangle visibleImageRect = Rectangle.Intersect(visibleArea, imageRect);
					Rectangle clippedRect = p.PreviewImageRect;
					paddingType = p.PaddingType;
					switch (paddingType)
					{
					case DPPSplitPaddingType.Top:
						clippedRect.Y += clippedRect.Height - visibleImageRect.Height;
						clippedRect.Height = visibleImageRect.Height;
						break;
					case DPPSplitPaddingType.Left:
						clippedRect.X += clippedRect.Width - visibleImageRect.Width;
						clippedRect.Width = visibleImageRect.Width;
						break;
					case DPPSplitPaddingType.Right:
						clippedRect.Width = visibleImageRect.Width;
						break;
					case DPPSplitPaddingType.Bottom:
						clippedRect.Height = visibleImageRect.Height;
						break;
					}
					// The float casts do not change the values here; the clipped rectangle is
					// returned directly in preview pixels.
					return new Rectangle((int)((float)clippedRect.X), (int)((float)clippedRect.Y), (int)((float)clippedRect.Width), (int)((float)clippedRect.Height)).ConvertToDppRect();
				}
				result = p.PreviewImageRect.ConvertToDppRect();
			}
			return result;
		}

		/// <summary>
		/// Reads the rectangle under property 196864 from the parent image when there is one, else
		/// from this object. If the read fails, the input is returned unchanged; otherwise the view
		/// and source rectangles are moved into it with CorrectInRect.
		/// </summary>
		private Tuple<DppRect, DppRect, DppSize> CorrectViewSrcRect(Tuple<DppRect, DppRect, DppSize> viewSrcDst)
		{
			uint err = 96u;
			DppRect imageRect = default(DppRect);
			if (this.ParentImage != null)
			{
				err = this.ParentImage.GetPropertyDataWithID<DppRect>(196864u, out imageRect);
			}
			else
			{
				err = this.GetPropertyDataWithID(196864u, out imageRect);
			}
			Tuple<DppRect, DppRect, DppSize> result;
			if (err != 0u)
			{
				result = viewSrcDst;
			}
			else
			{
				Rectangle imageBounds = imageRect.ConvertToRectangle();
				result = Tuple.Create<DppRect, DppRect, DppSize>(viewSrcDst.Item1.ConvertToRectangle().CorrectInRect(imageBounds, Point.Empty).ConvertToDppRect(), viewSrcDst.Item2.ConvertToRectangle().CorrectInRect(imageBounds, Point.Empty).ConvertToDppRect(), viewSrcDst.Item3);
			}
			return result;
		}

		/// <summary>
		/// Like CorrectViewSrcRect, but the bounds are scaled to zoomed preview pixels first,
		/// because scroll rectangles are in that space.
		/// </summary>
		protected DppRect CorrectViewScrollSrcRect(DppRect viewSrcDst)
		{
			uint err = 96u;
			DppRect imageRect = default(DppRect);
			if (this.ParentImage != null)
			{
				err = this.ParentImage.GetPropertyDataWithID<DppRect>(196864u, out imageRect);
			}
			else
			{
				err = this.GetPropertyDataWithID(196864u, out imageRect);
			}
			DppRect result;
			if (err != 0u)
			{
				result = viewSrcDst;
			}
			else
			{
				// Fit view uses scale 1. Example: 6000x4000 bounds at ratio 0.25 become 1500x1000
				// before the view rectangle is moved inside them.
				float scale = this.DevelopmentParameter.PreviewImageFit ? 1f : this.DevelopmentParameter.PreviewImageRatio;
				Rectangle imageBounds = new Rectangle((int)(imageRect.point.x * scale), (int)(imageRect.point.y * scale), (int)(imageRect.size.width * scale), (int)(imageRect.size.height * scale));
				result = viewSrcDst.ConvertToRectangle().CorrectInRect(imageBounds, Point.Empty).ConvertToDppRect();
			}
			return result;
		}

		/// <summary>
		/// Replaces the cached bitmap and the HDR image object from a native image. IntPtr.Zero
		/// clears both. An HDR image is either converted to SDR or kept as an HDR image object; an
		/// SDR image gets warning colours for Normal and Multi before the bitmap is built.
		/// </summary>
		protected uint PreviewCreateImage(IntPtr imageRef)
		{
			bool keepHdrImage = false;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.previewImageLock, ref lockTaken);
				// The old bitmap is disposed before the new one is built, so if a step below fails
				// and returns, HasPreview becomes false.
				if (this.previewImage != null)
				{
					this.previewImage.Dispose();
					this.previewImage = null;
				}
				if (imageRef != IntPtr.Zero)
				{
					uint err = 2u;
					this.IsConvertedToSDR = false;
					using (DSFImageObject imageObj = new DSFImageObject(imageRef))
					{
						uint? hdrProcessMode = imageObj.HDRProcessMode;
						// Requested before IsHDRSupport is read below, once for each non-zero
						// image.
						this.EventUpdateIsHDRSupport.Request();
						if (hdrProcessMode.GetValueOrDefault() == (uint)DppHDRProcessMode.HDR && hdrProcessMode != null)
						{
							// HDR output is kept only when HDR is supported and the preview type
							// is not Navigator, Brush, CopyStamp or CropRotate; every other HDR
							// case is converted to SDR and gets the colour profile.
							if (!this.IsHDRSupport || this.processType == DSFPreviewProcessType.Navigator || this.ProcessType == DSFPreviewProcessType.Brush || this.ProcessType == DSFPreviewProcessType.CopyStamp || this.ProcessType == DSFPreviewProcessType.CropRotate)
							{
								err = imageObj.ConvertImageHDRToSDR();
								this.IsConvertedToSDR = imageObj.IsConvertedToSDR;
								if (IsError(err))
								{
									return err;
								}
								DSF.SetColorProfileImage(this, imageRef);
							}
							else
							{
								// Kept HDR images skip the colour profile and warning colours
								// here; the HDR image object built below carries them to
								// DrawToHDRView.
								keepHdrImage = true;
							}
						}
						else
						{
							// Highlight and shadow warnings are drawn only for Normal and Multi
							// previews.
							if (this.ProcessType == DSFPreviewProcessType.Normal || this.ProcessType == DSFPreviewProcessType.Multi)
							{
								err = this.SetWarningHighlightShadowImage(imageRef);
								if (IsError(err))
								{
									return err;
								}
							}
							DSF.SetColorProfileImage(this, imageRef);
						}
					}
					// The bitmap is built from imageRef after the conversion or warning and
					// profile steps above.
					this.previewImage = DSFUtility.CreateBitmapImage(imageRef);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.previewImageLock);
				}
			}
			lockTaken = false;
			try
			{
				// Taken after previewImageLock has been released; the two locks are never nested
				// here or in DrawToHDRView, so a drawer can briefly pair a new bitmap with the
				// previous HDR object.
				Monitor.Enter(this.imageObjectLock, ref lockTaken);
				if (this.imageObject != null)
				{
					this.imageObject.Dispose();
				}
				this.imageObject = null;
				if (keepHdrImage)
				{
					IntPtr image = IntPtr.Zero;
					// GetPartialImage returns its own reference, which may be a cropped half for
					// split layouts. That reference is released once the image object has been
					// constructed.
					this.GetPartialImage(imageRef, out image);
					this.imageObject = new DSFImageObject(image);
					DppMWRelease(image);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.imageObjectLock);
				}
			}
			return 0u;
		}

		/// <summary>
		/// Gives an SDR bitmap with the same warning and profile handling as the cached preview,
		/// without touching the cache. The caller owns the bitmap, and a zero image returns 0 with
		/// a null bitmap.
		/// </summary>
		protected uint PreviewCreateBitmap(IntPtr imageRef, out Bitmap bitmap)
		{
			bitmap = null;
			if (imageRef != IntPtr.Zero)
			{
				uint err = 2u;
				if (this.ProcessType == DSFPreviewProcessType.Normal ||
					this.ProcessType == DSFPreviewProcessType.Multi)
				{
					err = this.SetWarningHighlightShadowImage(imageRef);
					if (IsError(err))
					{
						return err;
					}
				}
				DSF.SetColorProfileImage(this, imageRef);
				bitmap = DSFUtility.CreateBitmapImage(imageRef);
			}
			return 0u;
		}

		/// <summary>
		/// Caches and announces an image from crop-rotate and copy-stamp operations. Always returns
		/// 0. A zero image, or a movie that is not a supported file, marks the preview invalid and
		/// shows a placeholder of the given size.
		/// </summary>
		private uint SetPreviewImage(IntPtr image, DppSize size)
		{
			this.IsInvalidImage = (image == IntPtr.Zero || (this.IsMovieFile && !this.IsSupportedFile));
			uint result;
			if (!this.IsInvalidImage)
			{
				this.PreviewCreateImage(image);
				this.EventPreviewReadyImage.Request(this.GetImageDevelopQuality(image), true);
				this.EventPreviewReadyImageEX.Request();
				result = 0u;
			}
			else
			{
				this.PreviewCacheInvalidImage(size.width, size.height);
				this.EventPreviewReadyImage.Request(DSFDevelopQuality.High, true);
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// A size is used only when both width and height are non-zero; for example (500, 0) falls
		/// back to InvalidImageSize. An empty fallback caches null, which clears the preview.
		/// </summary>
		protected void PreviewCacheInvalidImage(int width = 0, int height = 0)
		{
			Size size = (width != 0 && height != 0) ? new Size(width, height) : this.InvalidImageSize;
			// The placeholder is redrawn at ScaledWidth by ScaledHeight with bicubic filtering,
			// and the scaled copy is what is cached.
			Bitmap bitmap = (size != Size.Empty) ? DSFUtility.GetInvalidImageEx(size, this, true, false) : null;
			if (bitmap != null)
			{
				int scaledWidth = bitmap.ScaledWidth();
				int scaledHeight = bitmap.ScaledHeight();
				Bitmap scaledBitmap = new Bitmap(scaledWidth, scaledHeight);
				Graphics graphics = Graphics.FromImage(scaledBitmap);
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.DrawImage(bitmap, 0, 0, scaledWidth, scaledHeight);
				graphics.Dispose();
				bitmap = scaledBitmap;
			}
			this.PreviewCacheImage(bitmap);
		}

		/// <summary>
		/// Takes ownership of bitmap; the previous cached bitmap is disposed under the same lock so
		/// drawers never see a disposed image.
		/// </summary>
		private void PreviewCacheImage(Bitmap bitmap)
		{
			lock (this.previewImageLock)
			{
				if (this.previewImage != null)
				{
					this.previewImage.Dispose();
					this.previewImage = null;
				}
				this.previewImage = bitmap;
			}
		}

		/// <summary>
		/// Draws at the cached bitmap's pixel size with no scaling. The source rectangle matches
		/// the destination size.
		/// </summary>
		public void Draw(Graphics g, Rectangle rect)
		{
			lock (this.previewImageLock)
			{
				if (this.previewImage != null)
				{
					Rectangle destRect = rect;
					// When zoomed with padding, the bitmap covers only the visible part, so it is
					// placed in the visible part of the area. Example: area 800 high, bitmap 600
					// high, Bottom padding shifts it down by 200 to sit against the bottom edge.
					if (this.DevelopmentParameter != null && !this.DevelopmentParameter.PreviewImageFit && this.DevelopmentParameter.PaddingType != DPPSplitPaddingType.None)
					{
						Rectangle areaRect = new Rectangle(Point.Empty, this.DevelopmentParameter.PreviewAreaSize);
						destRect = Rectangle.Intersect(areaRect, rect);
						destRect.Size = this.previewImage.Size;
						if (this.DevelopmentParameter.PaddingType == DPPSplitPaddingType.Bottom)
						{
							destRect.Offset(0, areaRect.Bottom - destRect.Bottom);
						}
						else if (this.DevelopmentParameter.PaddingType == DPPSplitPaddingType.Right)
						{
							destRect.Offset(areaRect.Right - destRect.Right, 0);
						}
					}
					g.DrawImage(this.previewImage, destRect, new Rectangle(0, 0, destRect.Size.Width, destRect.Size.Height), GraphicsUnit.Pixel);
				}
			}
		}

		/// <summary>
		/// Places the HDR image object with the same rule Draw uses and passes a null object when
		/// the current image is not HDR. The location is computed under previewImageLock and the
		/// object read under imageObjectLock.
		/// </summary>
		public void DrawToHDRView(DSFHDRViewController hdrViewController, Rectangle rect)
		{
			Rectangle destRect = rect;
			lock (this.previewImageLock)
			{
				if (this.previewImage != null && this.DevelopmentParameter != null && !this.DevelopmentParameter.PreviewImageFit && this.DevelopmentParameter.PaddingType != DPPSplitPaddingType.None)
				{
					Rectangle areaRect = new Rectangle(Point.Empty, this.DevelopmentParameter.PreviewAreaSize);
					destRect = Rectangle.Intersect(areaRect, rect);
					destRect.Size = this.previewImage.Size;
					if (this.DevelopmentParameter.PaddingType == DPPSplitPaddingType.Bottom)
					{
						destRect.Offset(0, areaRect.Bottom - destRect.Bottom);
					}
					else if (this.DevelopmentParameter.PaddingType == DPPSplitPaddingType.Right)
					{
						destRect.Offset(areaRect.Right - destRect.Right, 0);
					}
				}
			}
			lock (this.imageObjectLock)
			{
				if (hdrViewController != null)
				{
					hdrViewController.SetImageData(this.imageObject, destRect.Location);
				}
			}
		}

		/// <summary>
		/// Draws a scrolled frame by reusing the old bitmap shifted by the strip sizes, then
		/// painting the new strips on the exposed edges. Example: rect 800x600, vertical strip 30
		/// wide, horizontal strip 40 high, positive offsets: old pixels from (30,40,770,560) go to
		/// (0,0), the horizontal strip fills y 560 to 600 and the vertical strip fills x 770 to
		/// 800.
		/// </summary>
		public void PartialDraw(Graphics g, Rectangle rect, Bitmap dyImage, Bitmap dxImage, Bitmap oldImage)
		{
			Rectangle drawRect = rect;
			Rectangle areaRect = default(Rectangle);
			bool isPaddedZoom = false;
			bool negativeX = false;
			bool negativeY = false;
			if (this.DevelopmentParameter != null)
			{
				isPaddedZoom = (!this.DevelopmentParameter.PreviewImageFit && this.DevelopmentParameter.PaddingType != DPPSplitPaddingType.None);
				negativeX = (this.DevelopmentParameter.OffsetScroll.X < 0);
				negativeY = (this.DevelopmentParameter.OffsetScroll.Y < 0);
			}
			// In padded zoom the old bitmap is anchored against the Bottom or Right edge as in
			// Draw, and the strips later use the full visible area.
			if (isPaddedZoom)
			{
				areaRect = Rectangle.Intersect(new Rectangle(Point.Empty, this.DevelopmentParameter.PreviewAreaSize), rect);
				drawRect = areaRect;
				drawRect.Size = oldImage.Size;
				if (this.DevelopmentParameter.PaddingType == DPPSplitPaddingType.Bottom)
				{
					drawRect.Offset(0, areaRect.Bottom - drawRect.Bottom);
				}
				else if (this.DevelopmentParameter.PaddingType == DPPSplitPaddingType.Right)
				{
					drawRect.Offset(areaRect.Right - drawRect.Right, 0);
				}
			}
			int dx = (dxImage == null) ? 0 : dxImage.Width;
			int dy = (dyImage == null) ? 0 : dyImage.Height;
			if (oldImage != null)
			{
				Rectangle oldDestRect = drawRect;
				// Starts by skipping the strip widths in the old image, which suits a positive
				// scroll; a negative direction instead reads from the left or top and moves the
				// destination by the strip size.
				Rectangle oldSrcRect = new Rectangle(drawRect.X + dx, drawRect.Y + dy, oldImage.Width - drawRect.X - dx, oldImage.Height - drawRect.Y - dy);
				if (negativeX)
				{
					oldDestRect.X += dx;
					oldSrcRect.X = drawRect.X;
				}
				if (negativeY)
				{
					oldDestRect.Y += dy;
					oldSrcRect.Y = drawRect.Y;
				}
				oldDestRect.Width = oldSrcRect.Width;
				oldDestRect.Height = oldSrcRect.Height;
				g.DrawImage(oldImage, oldDestRect, oldSrcRect, GraphicsUnit.Pixel);
			}
			if (isPaddedZoom)
			{
				drawRect = areaRect;
			}
			// A positive vertical scroll puts the horizontal strip at the bottom; a negative one
			// puts it at the top, shifted right past the vertical strip when the horizontal scroll
			// is also negative.
			if (dyImage != null)
			{
				Rectangle dyDestRect = drawRect;
				if (negativeX)
				{
					dyDestRect.X += dx;
				}
				if (!negativeY)
				{
					dyDestRect.Y += drawRect.Height - dy;
				}
				dyDestRect.Width -= dx;
				dyDestRect.Height = dy;
				g.DrawImage(dyImage, dyDestRect, new Rectangle(0, 0, dyImage.Width, dyImage.Height), GraphicsUnit.Pixel);
			}
			// The vertical strip keeps the full height, so it also covers the corner that the
			// horizontal strip leaves out.
			if (dxImage != null)
			{
				Rectangle dxDestRect = drawRect;
				if (!negativeX)
				{
					dxDestRect.X += drawRect.Width - dx;
				}
				dxDestRect.Width = dx;
				g.DrawImage(dxImage, dxDestRect, new Rectangle(0, 0, dxImage.Width, dxImage.Height), GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// Returns 0 with the ID on success. On error the ID is 0 and the native code is returned.
		/// </summary>
		public uint GetThumbnailID(out ulong thumbnailID)
		{
			thumbnailID = 0UL;
			IntPtr thumbnailHandle = IntPtr.Zero;
			uint result;
			try
			{
				uint err = DppMWPreviewProcessCopyThumbnailProcessInfo(this.procHandle, out thumbnailHandle, out thumbnailID);
				if (err != 0u)
				{
					thumbnailID = 0UL;
					result = err;
					return result;
				}
			}
			finally
			{
				// The thumbnail handle is released in finally on every path, including the error
				// return.
				DppMWRelease(thumbnailHandle);
				thumbnailHandle = IntPtr.Zero;
			}
			result = 0u;
			return result;
		}

		/// <summary>
		/// Builds a native snapshot of the current settings and sets three properties on it in
		/// order: the ratio code from GetDevelopParameterPreviewRatio (197120), the develop size
		/// (197121) and the source rectangle (197122). The caller must release the snapshot even
		/// when an error is returned, since it may already exist.
		/// </summary>
		protected uint CreateSnapshot(out IntPtr snapShot)
		{
			snapShot = IntPtr.Zero;
			uint err = 2u;
			uint result;
			if (IsError(err = DppMWCreateProcessSnapshot(this.procHandle, 0UL, out snapShot)))
			{
				result = err;
			}
			else
			{
				int developParameterPreviewRatio = this.GetDevelopParameterPreviewRatio();
				if (IsError(err = DppMWSetPropertyDataWithIDValue(snapShot, 0UL, 197120u, 0, 4, developParameterPreviewRatio)))
				{
					result = err;
				}
				else
				{
					DppSize developSize = default(DppSize);
					// Fit view develops at DstSize. Zoomed view develops the whole image at the
					// zoom ratio, rounded with Convert.ToInt32; for example 6000x4000 at 0.25
					// gives 1500x1000. When the image rectangle cannot be read the size is 0x0.
					if (this.DevelopmentParameter.PreviewImageFit)
					{
						developSize = this.DevelopmentParameter.DstSize;
					}
					else
					{
						DppRect imageRect = default(DppRect);
						err = this.GetPropertyDataWithID(196864u, out imageRect);
						if (IsError(err))
						{
							imageRect = default(DppRect);
						}
						this.imageFullSize = imageRect.size;
						// imageFullSize is updated as a side effect of every zoomed snapshot, and
						// CropRotateGetCropRotateInfo without an angle reports it.
						developSize.width = Convert.ToInt32((float)this.imageFullSize.width * this.DevelopmentParameter.PreviewImageRatio);
						developSize.height = Convert.ToInt32((float)this.imageFullSize.height * this.DevelopmentParameter.PreviewImageRatio);
					}
					if (IsError(err = DppMWSetPropertyDataWithID<DppSize>(snapShot, 0UL, 197121u, 0, developSize)))
					{
						result = err;
					}
					else
					{
						// Fit view takes the whole develop size from the origin; zoomed view uses
						// the SrcRect written by UpdateDevelopParameterPreviewImageArea.
						DppRect srcRect = default(DppRect);
						if (this.DevelopmentParameter.PreviewImageFit)
						{
							srcRect.point.x = 0;
							srcRect.point.y = 0;
							srcRect.size = developSize;
						}
						else
						{
							srcRect = this.DevelopmentParameter.SrcRect;
						}
						if (IsError(err = DppMWSetPropertyDataWithID<DppRect>(snapShot, 0UL, 197122u, 0, srcRect)))
						{
							result = err;
						}
						else
						{
							result = 0u;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Decides whether a finished image still matches the current settings. A zero snapshot
		/// counts as valid. Otherwise the current geometry is recomputed into DevelopmentParameter,
		/// a new snapshot is built and compared by ProcessImage; any failure counts as stale.
		/// </summary>
		private bool IsProcessSnapshotValid(IntPtr inSnapshot)
		{
			bool result;
			if (inSnapshot == IntPtr.Zero)
			{
				result = true;
			}
			else
			{
				uint err = 2u;
				// Writes the recomputed rectangles into DevelopmentParameter, so this check also
				// updates shared state. It runs on the dispatcher thread through
				// processSnapshotValidation.
				err = this.UpdateDevelopParameterPreviewImageArea();
				IntPtr currentSnapshot = IntPtr.Zero;
				bool isSame = false;
				bool result2;
				try
				{
					err = this.CreateSnapshot(out currentSnapshot);
					if (IsError(err) || currentSnapshot == IntPtr.Zero)
					{
						result2 = false;
						return result2;
					}
					if (IsError(err = DppMWProcessSnapshotCompare(currentSnapshot, inSnapshot, DppProcessSnapshotCompareType.ProcessImage, ref isSame)))
					{
						result2 = false;
						return result2;
					}
				}
				finally
				{
					if (currentSnapshot != IntPtr.Zero)
					{
						DppMWRelease(currentSnapshot);
						currentSnapshot = IntPtr.Zero;
					}
				}
				result = isSame;
			}
			return result;
		}

		/// <summary>
		/// Maps the quality code stored on the native image to DSFDevelopQuality: 0 Half, 1 Low, 2
		/// Normal, 3 High. An unknown code or a failed read gives Normal, and a zero image gives
		/// High.
		/// </summary>
		protected DSFDevelopQuality GetImageDevelopQuality(IntPtr image)
		{
			DSFDevelopQuality result;
			if (image == IntPtr.Zero)
			{
				result = DSFDevelopQuality.High;
			}
			else
			{
				uint qualityCode = 2u;
				uint err = DppMWGetPropertyDataWithID<uint>(image, 0UL, 983808u, 0, out qualityCode);
				if (IsError(err))
				{
					result = DSFDevelopQuality.Normal;
				}
				else
				{
					switch (qualityCode)
					{
					case 0u:
						result = DSFDevelopQuality.Half;
						break;
					case 1u:
						result = DSFDevelopQuality.Low;
						break;
					case 2u:
						result = DSFDevelopQuality.Normal;
						break;
					case 3u:
						result = DSFDevelopQuality.High;
						break;
					default:
						result = DSFDevelopQuality.Normal;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The view rectangle is always the source rectangle; this wraps CaleBaseImageRect so
		/// callers get all three values.
		/// </summary>
		private uint CalcPreviewRect(out DppRect viewRect, out DppRect srcRect, out DppSize dstSize)
		{
			viewRect = default(DppRect);
			srcRect = default(DppRect);
			dstSize = default(DppSize);
			uint result = this.CaleBaseImageRect(out srcRect, out dstSize);
			viewRect = srcRect;
			return result;
		}

		/// <summary>
		/// Works out the image area to develop and its output size. Fit view fits the image
		/// rectangle into the preview area. Zoomed view divides the preview rectangle by the zoom
		/// ratio. Unsupported files use ZoomImageRect as it is.
		/// </summary>
		private uint CaleBaseImageRect(out DppRect srcRect, out DppSize dstSize)
		{
			Size previewAreaSize = this.DevelopmentParameter.PreviewAreaSize;
			Rectangle previewImageRect = this.DevelopmentParameter.PreviewImageRect;
			float previewImageRatio = this.DevelopmentParameter.PreviewImageRatio;
			srcRect = default(DppRect);
			dstSize = default(DppSize);
			uint err = 2u;
			uint result;
			// In fit view, a failed read of the image rectangle returns the error; an empty
			// rectangle returns 0 with both outputs left at their defaults.
			if (this.DevelopmentParameter.PreviewImageFit)
			{
				DppRect imageRect = default(DppRect);
				if (this.ParentImage != null)
				{
					err = this.ParentImage.GetPropertyDataWithID<DppRect>(196864u, out imageRect);
				}
				else
				{
					err = this.GetPropertyDataWithID(196864u, out imageRect);
				}
				if (IsError(err))
				{
					result = err;
				}
				else
				{
					if (!imageRect.IsEmpty())
					{
						DppRect fitRect = default(DppRect);
						double scale = DPPPreviewRegistryScales.Scale100;
						// The area is shrunk by Infrate with a negative FitBoundsMargin, then
						// widened by PaddingSize on the padded axis so the fit can reach into the
						// padding.
						dstSize = previewAreaSize.ConvertToDppSize();
						dstSize = dstSize.Infrate(-DPPConst.FitBoundsMargin, -DPPConst.FitBoundsMargin);
						switch (this.DevelopmentParameter.PaddingType)
						{
						case DPPSplitPaddingType.Right:
						case DPPSplitPaddingType.Left:
							dstSize.width += this.DevelopmentParameter.PaddingSize;
							break;
						case DPPSplitPaddingType.Top:
						case DPPSplitPaddingType.Bottom:
							dstSize.height += this.DevelopmentParameter.PaddingSize;
							break;
						}
						// Fits the image size into the box. The result replaces the box as
						// destination, except for Navigator, which keeps the whole box, and the
						// source is the full image rectangle.
						err = DppMWCalculateImageFitRect(dstSize, imageRect.size, out fitRect, ref scale);
						if (IsError(err))
						{
							result = err;
							return result;
						}
						srcRect.point = imageRect.point;
						srcRect.size = imageRect.size;
						if (!fitRect.size.IsEmpty())
						{
							dstSize = ((this.processType == DSFPreviewProcessType.Navigator) ? dstSize : fitRect.size);
						}
					}
					result = 0u;
				}
			}
			else
			{
				if (this.IsSupportedFile)
				{
					// Example: preview rectangle (200,100,800,600) at ratio 0.5 gives a source
					// size of ceil(1600) by ceil(1200) and a destination of 800x600. A zero
					// preview width or height falls back to the area size.
					srcRect.point.x = previewImageRect.X.Division(previewImageRatio);
					srcRect.point.y = previewImageRect.Y.Division(previewImageRatio);
					srcRect.size.width = (int)Math.Ceiling((double)((float)previewImageRect.Width / previewImageRatio));
					srcRect.size.height = (int)Math.Ceiling((double)((float)previewImageRect.Height / previewImageRatio));
					dstSize.width = ((previewImageRect.Width != 0) ? previewImageRect.Width : previewAreaSize.Width);
					dstSize.height = ((previewImageRect.Height != 0) ? previewImageRect.Height : previewAreaSize.Height);
				}
				else
				{
					srcRect = this.DevelopmentParameter.ZoomImageRect.ConvertToDppRect();
					dstSize = this.DevelopmentParameter.ZoomImageRect.Size.ConvertToDppSize();
				}
				// An empty source in zoomed or unsupported mode returns 2, which
				// CreatePreviewImage passes on.
				if (srcRect.ConvertToRectangle().IsEmpty)
				{
					result = 2u;
					return result;
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Copies the image rectangle into OriginalImageRect only when it can be read and is not
		/// empty; otherwise the previous value stays.
		/// </summary>
		private bool SetOriginalImageArea()
		{
			DppRect imageRect = default(DppRect);
			uint err = this.GetPropertyDataWithID(196864u, out imageRect);
			bool result;
			if (IsError(err) || imageRect.IsEmpty())
			{
				result = false;
			}
			else
			{
				this.OriginalImageRect = imageRect.ConvertToRectangle();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// The rectangles are written back even when the calculation fails, so DevelopmentParameter
		/// may then hold defaults or partial values.
		/// </summary>
		protected uint UpdateDevelopParameterPreviewImageArea()
		{
			DppRect viewRect = default(DppRect);
			DppRect srcRect = default(DppRect);
			DppSize dstSize = default(DppSize);
			uint result = this.CalcPreviewRect(out viewRect, out srcRect, out dstSize);
			this.DevelopmentParameter.ViewRect = viewRect;
			this.DevelopmentParameter.SrcRect = srcRect;
			this.DevelopmentParameter.DstSize = dstSize;
			return result;
		}

		/// <summary>
		/// Maps the preview scale to the ratio code written into snapshots. Navigator and fit view
		/// use 2, and the listed scales 12.5% to 400% map to 3 to 9. Float equality is exact, so
		/// any other ratio gives 0. GetPartialImage crops only for code 2.
		/// </summary>
		protected int GetDevelopParameterPreviewRatio()
		{
			int result;
			if (this.processType == DSFPreviewProcessType.Navigator)
			{
				result = 2;
			}
			else if (this.DevelopmentParameter.PreviewImageFit)
			{
				result = 2;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale12_5)
			{
				result = 3;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale25)
			{
				result = 4;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale50)
			{
				result = 5;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale100)
			{
				result = 6;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale200)
			{
				result = 7;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale300)
			{
				result = 8;
			}
			else if (this.DevelopmentParameter.PreviewImageRatio == DPPPreviewRegistryScales.Scale400)
			{
				result = 9;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// For an invalid image, reads of properties 196864 and 196610 succeed with an empty
		/// rectangle instead of asking the native side, so geometry code sees an empty image rather
		/// than an error.
		/// </summary>
		public new uint GetPropertyDataWithID(uint inPropertyID, out DppRect outPropertyData)
		{
			uint result;
			if (this.IsInvalidImage && (inPropertyID == 196864u || inPropertyID == 196610u))
			{
				outPropertyData = default(DppRect);
				result = 0u;
			}
			else
			{
				result = this.GetPropertyDataWithID<DppRect>(inPropertyID, out outPropertyData);
			}
			return result;
		}

		/// <summary>
		/// Like the overrides that follow, this forwards to ParentImage when set and otherwise
		/// calls the base with flags 0, so the incoming setPropFlags value is never used.
		/// </summary>
		protected override uint SetPropertyStateWithID(uint propertyID, int setPropFlags, bool propertyState)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.SetPropertyStateWithID(propertyID, 0, propertyState);
			}
			else
			{
				result = this.ParentImage.SetPropertyStateWithID(propertyID, propertyState);
			}
			return result;
		}

		protected override uint SetPropertyDataWithID(uint propertyID, int setPropFlags, object propertyData, bool isPropertyChanging)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.SetPropertyDataWithID(propertyID, 0, propertyData, isPropertyChanging);
			}
			else
			{
				result = this.ParentImage.SetPropertyDataWithID(propertyID, propertyData, isPropertyChanging);
			}
			return result;
		}

		protected override uint SetPictureStyleFile(string filePath, int setPropFlags)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.SetPictureStyleFile(filePath, 0);
			}
			else
			{
				result = this.ParentImage.SetPictureStyleFile(filePath);
			}
			return result;
		}

		protected override uint CropRotateClearCropInfo(int setPropFlags)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.CropRotateClearCropInfo(0);
			}
			else
			{
				result = this.ParentImage.CropRotateClearCropInfo();
			}
			return result;
		}

		protected override uint RevertRecipeToCaptured(int setPropFlags)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.RevertRecipeToCaptured(0);
			}
			else
			{
				result = this.ParentImage.RevertRecipeToCaptured();
			}
			return result;
		}

		protected override uint RevertRecipeItemToCaptured(uint propertyID, int setPropFlags)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.RevertRecipeItemToCaptured(propertyID, 0);
			}
			else
			{
				result = this.ParentImage.RevertRecipeItemToCaptured(propertyID);
			}
			return result;
		}

		protected override uint RevertRecipeItemsToCaptured(uint[] propertyIDs, int setPropFlags)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.RevertRecipeItemsToCaptured(propertyIDs, 0);
			}
			else
			{
				result = this.ParentImage.RevertRecipeItemsToCaptured(propertyIDs);
			}
			return result;
		}

		protected override uint RevertRecipeToLastSaved(int setPropFlags)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.RevertRecipeToLastSaved(0);
			}
			else
			{
				result = this.ParentImage.RevertRecipeToLastSaved();
			}
			return result;
		}

		protected override uint SetRecipe(DSFRecipe recipe, int setPropFlags, bool isPropertyChanging)
		{
			uint result;
			if (this.ParentImage == null)
			{
				result = base.SetRecipe(recipe, 0, isPropertyChanging);
			}
			else
			{
				result = this.ParentImage.SetRecipe(recipe, isPropertyChanging);
			}
			return result;
		}

		/// <summary>
		/// The native call writes imageFullSize, validRect and isUserCrop directly, and these
		/// cached values are also returned to the caller. CropRotateNotifyImageViewSize should run
		/// first, because the placeholder size comes from RequestSize.
		/// </summary>
		public uint CropRotateProcessCropRotateImage(double arbitraryAngle, out Rectangle cropRect, out bool isUserCrop)
		{
			uint err = 2u;
			cropRect = Rectangle.Empty;
			isUserCrop = false;
			IntPtr image = IntPtr.Zero;
			uint result;
			try
			{
				err = DppMWCropRotateProcessCropRotateImage(this.procHandle, arbitraryAngle, out image, out this.imageFullSize, out this.validRect, out this.isUserCrop);
				if (IsError(err))
				{
					result = err;
					return result;
				}
				isUserCrop = this.isUserCrop;
				cropRect = this.validRect.ConvertToRectangle();
				// The result of SetPreviewImage is ignored; it always returns 0.
				this.SetPreviewImage(image, this.RequestSize.ConvertToDppSize());
			}
			finally
			{
				if (image != IntPtr.Zero)
				{
					DppMWRelease(image);
					image = IntPtr.Zero;
				}
			}
			result = 0u;
			return result;
		}

		/// <summary>
		/// Returns the values cached by the last crop-rotate develop, SetCropRectangle or zoomed
		/// snapshot, without a native call.
		/// </summary>
		public uint CropRotateGetCropRotateInfo(out Size fullviewSize, out Rectangle validRect, out bool isUserCrop)
		{
			uint err = 0u;
			fullviewSize = this.imageFullSize.ConvertToSize();
			validRect = this.validRect.ConvertToRectangle();
			isUserCrop = this.isUserCrop;
			return err;
		}

		/// <summary>
		/// Asks the native side for the given angle and leaves the cached crop values unchanged.
		/// </summary>
		public uint CropRotateGetCropRotateInfo(double arbitraryAngle, out Size fullviewSize, out Size imageSize, out Rectangle validRect, out bool isUserCrop)
		{
			DppSize dppFullviewSize = default(DppSize);
			DppSize dppImageSize = default(DppSize);
			DppRect dppValidRect = default(DppRect);
			isUserCrop = false;
			uint result = DppMWCropRotateGetCropRotateInfoEx(this.procHandle, arbitraryAngle, out dppFullviewSize, out dppImageSize, out dppValidRect, out isUserCrop);
			fullviewSize = dppFullviewSize.ConvertToSize();
			imageSize = dppImageSize.ConvertToSize();
			validRect = dppValidRect.ConvertToRectangle();
			return result;
		}

		public uint SetCropRectangle(Rectangle cropRect)
		{
			uint err = 2u;
			DppRect dppRect = cropRect.ConvertToDppRect();
			// Goes through the overridden property setter, so with a parent image the rectangle is
			// written on the parent. The cached crop info is then refreshed from the native
			// process.
			err = this.SetPropertyDataWithID(196864u, dppRect);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else if (IsError(err = DppMWCropRotateGetCropRotateInfo(this.procHandle, out this.imageFullSize, out this.validRect, out this.isUserCrop)))
			{
				result = err;
			}
			else
			{
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Stores the size used as the placeholder size by CropRotateProcessCropRotateImage, then
		/// tells the native process.
		/// </summary>
		public uint CropRotateNotifyImageViewSize(Size viewSize)
		{
			this.RequestSize = viewSize;
			DppSize dppViewSize = viewSize.ConvertToDppSize();
			return DppMWCropRotateNotifyImageViewSize(this.procHandle, dppViewSize);
		}

		/// <summary>
		/// A native error counts as not on the image.
		/// </summary>
		public bool CropRotateCheckPosition(Point point, Rectangle cropRect)
		{
			bool isOnImage = false;
			uint err = DppMWCropRotateCheckPosition(this.procHandle, point.ConvertToDppPoint(), out isOnImage);
			bool result;
			if (IsError(err))
			{
				result = false;
			}
			else
			{
				result = isOnImage;
			}
			return result;
		}

		/// <summary>
		/// The native side moves the mouse point; the rectangle then spans the fixed and adjusted
		/// points inclusively, with at least 8x8. Example: fixed (100,100) and adjusted (103,150)
		/// give x 100, y 100, width 4 raised to 8, height 51.
		/// </summary>
		public uint CropRotateAdjustPosition(Rectangle cropRect, Point fixedPoint, Point mousePoint, out Rectangle adjustRect)
		{
			adjustRect = Rectangle.Empty;
			DppPoint adjustedPoint = mousePoint.ConvertToDppPoint();
			uint err = DppMWCropRotateAdjustPosition(this.procHandle, fixedPoint.ConvertToDppPoint(), out adjustedPoint);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				DppRect dppRect = default(DppRect);
				dppRect.point.x = Math.Min(fixedPoint.X, adjustedPoint.x);
				dppRect.point.y = Math.Min(fixedPoint.Y, adjustedPoint.y);
				dppRect.size.width = Math.Abs(fixedPoint.X - adjustedPoint.x) + 1;
				dppRect.size.height = Math.Abs(fixedPoint.Y - adjustedPoint.y) + 1;
				if (dppRect.size.width < 8)
				{
					dppRect.size.width = 8;
				}
				if (dppRect.size.height < 8)
				{
					dppRect.size.height = 8;
				}
				adjustRect = dppRect.ConvertToRectangle();
				result = 0u;
			}
			return result;
		}

		public uint CropRotateAdjustXY(Rectangle currentCropRect, Rectangle cropRect, out Rectangle adjustRect)
		{
			adjustRect = Rectangle.Empty;
			DppRect dppRect = cropRect.ConvertToDppRect();
			uint err = DppMWCropRotateAdjustXY(this.procHandle, currentCropRect.ConvertToDppRect(), out dppRect);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				adjustRect = dppRect.ConvertToRectangle();
				result = 0u;
			}
			return result;
		}

		public uint CropRotateAdjustWH(Rectangle currentCropRect, Rectangle cropRect, out Rectangle adjustRect)
		{
			adjustRect = Rectangle.Empty;
			DppRect dppRect = cropRect.ConvertToDppRect();
			uint err = DppMWCropRotateAdjustWH(this.procHandle, currentCropRect.ConvertToDppRect(), out dppRect);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				adjustRect = dppRect.ConvertToRectangle();
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// On error the output is reset to its default so callers never see partial native output.
		/// </summary>
		public uint CropRotateAdjustCircularMask(DppCircularInfo circularInfo, out DppCircularInfo adjustCircularInfo)
		{
			uint err = DppMWCropRotateAdjustCircularMask(this.procHandle, circularInfo, out adjustCircularInfo);
			uint result;
			if (IsError(err))
			{
				adjustCircularInfo = default(DppCircularInfo);
				result = err;
			}
			else
			{
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// cropRatio is cast straight to DppImageCropRatioList, so the value must be one of that
		/// enum's members.
		/// </summary>
		public uint CropRotateAdjustRatio(uint cropRatio, double ratioX, double ratioY, Rectangle cropRect, out Rectangle adjustRect)
		{
			adjustRect = Rectangle.Empty;
			DppFPoint ratio;
			ratio = new DppFPoint
			{
				x = ratioX,
				y = ratioY
			};
			DppRect inCropRect = cropRect.ConvertToDppRect();
			uint err = DppMWCropRotateAdjustRatio(this.procHandle, (DppImageCropRatioList)cropRatio, ratio, out inCropRect);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				adjustRect = inCropRect.ConvertToRectangle();
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// radius is cast to uint without checks, so a negative value wraps to a very large radius.
		/// </summary>
		public uint CopyStampSetMask(bool useBrush, int radius)
		{
			return DppMWSetCopyStampMask(this.procHandle, useBrush ? DppStampPenType.Brush : DppStampPenType.Solid, (uint)radius);
		}

		public uint CopyStampSetMaskEx(bool useBrush, int radius, int feather)
		{
			return DppMWSetCopyStampMaskEx(this.procHandle, useBrush ? DppStampPenType.Brush : DppStampPenType.Solid, (uint)radius, (uint)feather);
		}

		/// <summary>
		/// Every copy-stamp edit below follows the same order: compute the source area and output
		/// size, call the native operation, then cache and announce the returned image through
		/// SetPreviewImage. The native image is released in finally.
		/// </summary>
		public uint CopyStampApply(Point srcStampPoint, Point dstStampPoint)
		{
			DppRect inSrcImageRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inSrcImageRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					DppPoint srcPoint = srcStampPoint.ConvertToDppPoint();
					DppPoint dstPoint = dstStampPoint.ConvertToDppPoint();
					err = DppMWApplyCopyStamp(this.procHandle, srcPoint, dstPoint, inSrcImageRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Same as CopyStampApply but calls the native line variant between the two points.
		/// </summary>
		public uint CopyStampApplyLine(Point srcStampPoint, Point dstStampPoint)
		{
			DppRect inSrcImageRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inSrcImageRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					DppPoint srcPoint = srcStampPoint.ConvertToDppPoint();
					DppPoint dstPoint = dstStampPoint.ConvertToDppPoint();
					err = DppMWApplyLineCopyStamp(this.procHandle, srcPoint, dstPoint, inSrcImageRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// The light flag selects Light or Dark dust reduction at the destination point.
		/// </summary>
		public uint CopyStampApplyDustReduction(bool isDustReductionLight, Point dstStampPoint)
		{
			DppRect inAreaRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inAreaRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					DppDustReductionType mode = isDustReductionLight ? DppDustReductionType.Light : DppDustReductionType.Dark;
					DppPoint position = dstStampPoint.ConvertToDppPoint();
					err = DppMWApplyDustReduction(this.procHandle, mode, position, inAreaRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Passed straight to the native process; nothing is redrawn here.
		/// </summary>
		public uint CopyStampCommit()
		{
			return DppMWCommitCopyStamp(this.procHandle);
		}

		public uint CopyStampGetCapability(out bool canDDD, out bool canRevert, out bool canUndo, out bool canRedo, out bool canApplyAll)
		{
			return DppMWGetCopyStampCapability(this.procHandle, out canDDD, out canRevert, out canUndo, out canRedo, out canApplyAll);
		}

		/// <summary>
		/// Revert, undo, redo and apply-all have no point arguments but recompute the area so the
		/// returned image matches the current view.
		/// </summary>
		public uint CopyStampRevert()
		{
			DppRect inAreaRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inAreaRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					err = DppMWRevertCopyStamp(this.procHandle, inAreaRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		public uint CopyStampUndo()
		{
			DppRect inAreaRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inAreaRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					err = DppMWUndoCopyStamp(this.procHandle, inAreaRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		public uint CopyStampRedo()
		{
			DppRect inAreaRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inAreaRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					err = DppMWRedoCopyStamp(this.procHandle, inAreaRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Same pattern as CopyStampRevert, using the native apply-all call.
		/// </summary>
		public uint CopyStampApplyAll()
		{
			DppRect inAreaRect = default(DppRect);
			DppSize inDstImageSize = default(DppSize);
			uint err = this.CopyStampCalcStampPositionDevelopArea(ref inAreaRect, ref inDstImageSize);
			uint result;
			if (IsError(err))
			{
				result = err;
			}
			else
			{
				IntPtr image = IntPtr.Zero;
				try
				{
					err = DppMWApplyAllCopyStamp(this.procHandle, inAreaRect, inDstImageSize, out image);
					if (IsError(err))
					{
						result = err;
						return result;
					}
					err = this.SetPreviewImage(image, inDstImageSize);
					if (IsError(err))
					{
						result = err;
						return result;
					}
				}
				finally
				{
					if (image != IntPtr.Zero)
					{
						DppMWRelease(image);
						image = IntPtr.Zero;
					}
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Uses CalcPreviewRect and, in zoomed view, trims the source at the image rectangle's
		/// right and bottom edges before scaling it by the zoom ratio. Example: image width 6000
		/// from x 0, source at x 5600 and width 800 is trimmed to 400, and at ratio 0.5 the
		/// destination width is 200.
		/// </summary>
		private uint CopyStampCalcStampPositionDevelopArea(ref DppRect srcImageRect, ref DppSize dstImageSize)
		{
			DppRect viewRect = default(DppRect);
			DppRect srcRect = default(DppRect);
			DppSize dstSize = default(DppSize);
			uint err = this.CalcPreviewRect(out viewRect, out srcRect, out dstSize);
			// In zoomed view the returned code comes from the image rectangle read, not from
			// CalcPreviewRect; fit view returns the CalcPreviewRect result and its values as they
			// are.
			if (!this.DevelopmentParameter.PreviewImageFit)
			{
				DppRect imageRect = default(DppRect);
				err = this.GetPropertyDataWithID(196864u, out imageRect);
				if (!IsError(err))
				{
					if (srcRect.point.x + srcRect.size.width > imageRect.point.x + imageRect.size.width)
					{
						srcRect.size.width = imageRect.point.x + imageRect.size.width - srcRect.point.x;
					}
					if (srcRect.point.y + srcRect.size.height > imageRect.point.y + imageRect.size.height)
					{
						srcRect.size.height = imageRect.point.y + imageRect.size.height - srcRect.point.y;
					}
				}
				dstSize.width = (int)((float)srcRect.size.width * this.DevelopmentParameter.PreviewImageRatio);
				dstSize.height = (int)((float)srcRect.size.height * this.DevelopmentParameter.PreviewImageRatio);
			}
			srcImageRect = srcRect;
			dstImageSize = dstSize;
			return err;
		}

		/// <summary>
		/// Converts the colours once into native RGB values for later develops. Passing null stores
		/// null, which turns warnings off, and leaves the old colours in place.
		/// </summary>
		public void SetWarningHighlightShadowInfo(DSFPreviewWarningHighlightShadowInfo highlightShadowInfo)
		{
			this.highlightShadowInfo = highlightShadowInfo;
			if (highlightShadowInfo != null)
			{
				this.highlightColor.bitsPerSample = highlightShadowInfo.HighlightBitsPerSample;
				this.highlightColor.R = Convert.ToUInt32(highlightShadowInfo.HighlightColor.R);
				this.highlightColor.G = Convert.ToUInt32(highlightShadowInfo.HighlightColor.G);
				this.highlightColor.B = Convert.ToUInt32(highlightShadowInfo.HighlightColor.B);
				this.shadowColor.bitsPerSample = highlightShadowInfo.ShadowBitsPerSample;
				this.shadowColor.R = Convert.ToUInt32(highlightShadowInfo.ShadowColor.R);
				this.shadowColor.G = Convert.ToUInt32(highlightShadowInfo.ShadowColor.G);
				this.shadowColor.B = Convert.ToUInt32(highlightShadowInfo.ShadowColor.B);
			}
		}

		/// <summary>
		/// Runs before the bitmap is built from the same image. Movies, unsupported files and
		/// invalid images are skipped with 0.
		/// </summary>
		private uint SetWarningHighlightShadowImage(IntPtr image)
		{
			uint result = 0u;
			if (this.IsMovieFile || !this.IsSupportedFile || this.IsInvalidImage)
			{
				result = 0u;
			}
			else if (this.highlightShadowInfo != null && this.highlightShadowInfo.EnableWarning && (this.highlightShadowInfo.HighlightEnable || this.highlightShadowInfo.ShadowEnable))
			{
				// Called only when warnings are enabled and at least one of highlight or shadow is
				// on; each side gets its own enable flag, bit depth, threshold and colour.
				result = DppMWApplyWarningColorToImage(image, this.highlightShadowInfo.ShadowEnable ? 1 : 0, this.highlightShadowInfo.ShadowBitsPerSample, this.highlightShadowInfo.ShadowThreshold, this.shadowColor, this.highlightShadowInfo.HighlightEnable ? 1 : 0, this.highlightShadowInfo.HighlightBitsPerSample, this.highlightShadowInfo.HighlightThreshold, this.highlightColor);
			}
			return result;
		}

		/// <summary>
		/// Lists the property IDs whose recipe values differ between this process and another one.
		/// A null or disposing process on either side returns 0 with an empty list.
		/// </summary>
		public uint GetDifferentPropertyID(DSFPreviewProcess previewProcess, out List<uint> diffPropertyIDList)
		{
			diffPropertyIDList = new List<uint>();
			uint result;
			if (previewProcess == null)
			{
				result = 0u;
			}
			else if (this.disposed || this.IsDisposing || previewProcess.disposed || previewProcess.IsDisposing)
			{
				result = 0u;
			}
			else
			{
				IntPtr diffArray = IntPtr.Zero;
				try
				{
					uint err = 2u;
					if (IsError(err = DppMWCreateNumberArray(out diffArray)))
					{
						result = err;
					}
					else if (IsError(err = DppMWCompareRecipes(this.ProcessHandle, previewProcess.procHandle, diffArray)))
					{
						result = err;
					}
					else
					{
						int count = 0;
						if (IsError(err = DppMWGetArrayCount(diffArray, out count)))
						{
							result = err;
						}
						else
						{
							// A failing item read returns that error with only the IDs read so
							// far; the native array is released in finally either way.
							for (int i = 0; i < count; i++)
							{
								uint propertyID = 0u;
								if (IsError(err = DppMWGetNumberArrayItem(diffArray, (uint)i, out propertyID)))
								{
									result = err;
									return result;
								}
								diffPropertyIDList.Add(propertyID);
							}
							result = 0u;
						}
					}
				}
				finally
				{
					if (diffArray != IntPtr.Zero)
					{
						DppMWRelease(diffArray);
						diffArray = IntPtr.Zero;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same as GetDifferentPropertyID but compares against a raw native process handle, and
		/// only this instance's disposal is checked.
		/// </summary>
		public uint GetDifferentPropertyIDEx(IntPtr procHandle, out List<uint> diffPropertyIDList)
		{
			diffPropertyIDList = new List<uint>();
			uint result;
			if (procHandle == IntPtr.Zero)
			{
				result = 0u;
			}
			else if (this.disposed || this.IsDisposing)
			{
				result = 0u;
			}
			else
			{
				IntPtr diffArray = IntPtr.Zero;
				try
				{
					uint err = 2u;
					if (IsError(err = DppMWCreateNumberArray(out diffArray)))
					{
						result = err;
					}
					else if (IsError(err = DppMWCompareRecipes(this.ProcessHandle, procHandle, diffArray)))
					{
						result = err;
					}
					else
					{
						int count = 0;
						if (IsError(err = DppMWGetArrayCount(diffArray, out count)))
						{
							result = err;
						}
						else
						{
							for (int i = 0; i < count; i++)
							{
								uint propertyID = 0u;
								if (IsError(err = DppMWGetNumberArrayItem(diffArray, (uint)i, out propertyID)))
								{
									result = err;
									return result;
								}
								diffPropertyIDList.Add(propertyID);
							}
							result = 0u;
						}
					}
				}
				finally
				{
					if (diffArray != IntPtr.Zero)
					{
						DppMWRelease(diffArray);
						diffArray = IntPtr.Zero;
					}
				}
			}
			return result;
		}

		public IntPtr GetProcessHandle()
		{
			return this.ProcessHandle;
		}

		/// <summary>
		/// Reads the full-view colour under the mouse and scales it for display. Errors return the
		/// native code with the colour at zero.
		/// </summary>
		public uint GetFullviewRGB(Point mousePoint, out DppRGB dppRGB)
		{
			dppRGB = new DppRGB
			{
				R = 0u,
				G = 0u,
				B = 0u
			};
			DppPoint dppPoint = mousePoint.ConvertToDppPoint();
			uint result;
			uint err;
			if (IsError(err = DppMWGetFullviewRGB(this.procHandle, 0UL, dppPoint, out dppRGB)))
			{
				result = err;
			}
			else
			{
				// 16-bit samples are reduced to 10 bits in HDR mode and 8 bits otherwise. Example:
				// 65535 becomes 65536/256 - 1 = 255, or 65536/64 - 1 = 1023 in HDR; 0 stays 0.
				if (dppRGB.bitsPerSample == 16u)
				{
					uint? hdrProcessMode = this.HDRProcessMode;
					if (hdrProcessMode.GetValueOrDefault() == (uint)DppHDRProcessMode.HDR && hdrProcessMode != null)
					{
						dppRGB.R = (dppRGB.R + 1u) / 64u;
						if (0u < dppRGB.R)
						{
							dppRGB.R -= 1u;
						}
						dppRGB.G = (dppRGB.G + 1u) / 64u;
						if (0u < dppRGB.G)
						{
							dppRGB.G -= 1u;
						}
						dppRGB.B = (dppRGB.B + 1u) / 64u;
						if (0u < dppRGB.B)
						{
							dppRGB.B -= 1u;
						}
					}
					else
					{
						dppRGB.R = (dppRGB.R + 1u) / 256u;
						if (0u < dppRGB.R)
						{
							dppRGB.R -= 1u;
						}
						dppRGB.G = (dppRGB.G + 1u) / 256u;
						if (0u < dppRGB.G)
						{
							dppRGB.G -= 1u;
						}
						dppRGB.B = (dppRGB.B + 1u) / 256u;
						if (0u < dppRGB.B)
						{
							dppRGB.B -= 1u;
						}
					}
				}
				// Clamped to 0..1023 in HDR mode and 0..255 otherwise, whatever the sample depth.
				uint? hdrProcessMode2 = this.HDRProcessMode;
				if (hdrProcessMode2.GetValueOrDefault() == (uint)DppHDRProcessMode.HDR && hdrProcessMode2 != null)
				{
					dppRGB.R = DPPUtility.Clamp<uint>(dppRGB.R, 0u, 1023u);
					dppRGB.G = DPPUtility.Clamp<uint>(dppRGB.G, 0u, 1023u);
					dppRGB.B = DPPUtility.Clamp<uint>(dppRGB.B, 0u, 1023u);
				}
				else
				{
					dppRGB.R = DPPUtility.Clamp<uint>(dppRGB.R, 0u, 255u);
					dppRGB.G = DPPUtility.Clamp<uint>(dppRGB.G, 0u, 255u);
					dppRGB.B = DPPUtility.Clamp<uint>(dppRGB.B, 0u, 255u);
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// An empty or null path leaves the monitor profile as it is. With developImage the current
		/// thumbnail ID is announced through EventPreviewImageChanged; a failed ID lookup returns
		/// its error without raising the event.
		/// </summary>
		public uint ChangeColorProfileInfo(string monitorProfilePath, bool developImage)
		{
			if (!monitorProfilePath.IsNullOrEmpty())
			{
				DSF.ChangeMonitorPrifilePath(this, monitorProfilePath);
			}
			uint result;
			if (developImage)
			{
				ulong thumbnailID = 0UL;
				uint err = this.GetThumbnailID(out thumbnailID);
				if (IsError(err))
				{
					result = err;
					return result;
				}
				this.EventPreviewImageChanged.Request(thumbnailID);
			}
			result = 0u;
			return result;
		}

		/// <summary>
		/// Reads the file type through the thumbnail process linked to this preview; the thumbnail
		/// handle is released in finally.
		/// </summary>
		private uint GetImageFileType(out DSFFileType fileType)
		{
			fileType = DSFFileType.Invalid;
			IntPtr thumbnailHandle = IntPtr.Zero;
			uint result;
			try
			{
				uint err = 2u;
				ulong thumbnailID = 0UL;
				if (IsError(err = DppMWPreviewProcessCopyThumbnailProcessInfo(this.procHandle, out thumbnailHandle, out thumbnailID)))
				{
					result = err;
				}
				else if (IsError(err = this.GetFileType(thumbnailHandle, thumbnailID, out fileType)))
				{
					result = err;
				}
				else
				{
					result = 0u;
				}
			}
			finally
			{
				DppMWRelease(thumbnailHandle);
				thumbnailHandle = IntPtr.Zero;
			}
			return result;
		}

		/// <summary>
		/// This method and the three after it pass their arguments straight to the native process
		/// and return its code.
		/// </summary>
		public uint RequestPreviewSetup()
		{
			return DppMWRequestPreviewSetup(this.procHandle);
		}

		public uint RequestAdditionalPreviewSetup(uint inParam)
		{
			return DppMWRequestAdditionalPreviewSetup(this.procHandle, inParam);
		}

		public uint GetLayerCount(out IntPtr outLayerCount)
		{
			return DppMWGetLayerCount(this.procHandle, out outLayerCount);
		}

		public uint SelectLayer(uint inLayerIndex)
		{
			return DppMWSelectLayer(this.procHandle, inLayerIndex);
		}

		/// <summary>
		/// Returns an empty string if either native call fails. 1024 is passed to the native path
		/// call as a buffer length.
		/// </summary>
		public override string GetFullName()
		{
			ulong thumbnailID = 0UL;
			IntPtr thumbnailHandle = IntPtr.Zero;
			string result;
			try
			{
				uint err = DppMWPreviewProcessCopyThumbnailProcessInfo(this.procHandle, out thumbnailHandle, out thumbnailID);
				if (IsError(err))
				{
					result = string.Empty;
				}
				else
				{
					string filePath = string.Empty;
					ulong extensionType = 0UL;
					// extensionType is read but not used here.
					err = DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(thumbnailHandle, thumbnailID, 1024, out filePath, out extensionType);
					if (IsError(err))
					{
						result = string.Empty;
					}
					else
					{
						result = filePath;
					}
				}
			}
			finally
			{
				DppMWRelease(thumbnailHandle);
			}
			return result;
		}

		/// <summary>
		/// Native callback. It retains the handles it was given, queues the work to the single
		/// worker, and returns 0 at once. The queued work releases the handles in finally, and if
		/// the pool rejects the event they are released here right away.
		/// </summary>
		private uint PreviewProcessEvent(uint inEvent, IntPtr inProcessHandle, IntPtr inDataRef, IntPtr inSnapshot, ulong inParam1, ulong inParam2, IntPtr inProcessContext, IntPtr inTaskContext)
		{
			uint result;
			// During disposal events are dropped without retaining anything.
			if (this.IsDisposing)
			{
				result = 0u;
			}
			else
			{
				// These retains keep the image, snapshot and process alive after the callback
				// returns; releaseAction undoes exactly these three.
				DppMWRetain(inProcessHandle);
				DppMWRetain(inDataRef);
				DppMWRetain(inSnapshot);
				Action releaseAction = delegate()
				{
					DppMWRelease(inSnapshot);
					DppMWRelease(inDataRef);
					DppMWRelease(inProcessHandle);
				};
				// Runs on the dispatcher thread and releases the snapshot and process references
				// taken just before BeginInvoke, whatever the result. An exception counts as a
				// stale image.
				Func<bool> processSnapshotValidation = delegate()
				{
					bool isValid;
					try
					{
						isValid = this.IsProcessSnapshotValid(inSnapshot);
					}
					catch
					{
						isValid = false;
					}
					finally
					{
						DppMWRelease(inSnapshot);
						DppMWRelease(inProcessHandle);
					}
					return isValid;
				};
				if (!this.previewProcessEventExecuteThread.QueueUserWorkItem(inEvent, delegate(object o)
				{
					try
					{
						switch (inEvent)
						{
						// A developed image arrived. A zero image, or a movie that is not
						// supported, gives a placeholder; otherwise the image is checked against
						// current settings before it is shown.
						case 1u:
						{
							this.SetOriginalImageArea();
							this.IsInvalidImage = (inDataRef == IntPtr.Zero || (this.IsMovieFile && !this.IsSupportedFile));
							if (!this.IsInvalidImage)
							{
								// Extra references owned by processSnapshotValidation, so the
								// validation holds its own references separate from the worker's.
								DppMWRetain(inProcessHandle);
								DppMWRetain(inSnapshot);
								DispatcherOperation dispatcherOperation = this.dispatcherObject.Dispatcher.BeginInvoke(DispatcherPriority.Normal, processSnapshotValidation);
								DispatcherOperationStatus dispatcherOperationStatus = DispatcherOperationStatus.Pending;
								// Waits in slices of PreviewSnapshotValidationTimeout so a
								// disposal request is seen between waits.
								while (dispatcherOperationStatus != DispatcherOperationStatus.Completed)
								{
									if (this.IsDisposing)
									{
										if (dispatcherOperationStatus == DispatcherOperationStatus.Pending)
										{
											// Abort succeeds only while the operation is still
											// pending. The delegate then never runs, so the worker
											// releases the two references the delegate would have
											// released.
											if (dispatcherOperation.Abort())
											{
												DppMWRelease(inSnapshot);
												DppMWRelease(inProcessHandle);
											}
										}
										else
										{
											// Already running: the worker waits for it to finish
											// so its releases happen before the worker returns.
											dispatcherOperationStatus = DSFDispatcher.Wait(dispatcherOperation);
										}
										return;
									}
									dispatcherOperationStatus = DSFDispatcher.Wait(dispatcherOperation, DPPConst.PreviewSnapshotValidationTimeout);
								}
								// A stale result is dropped; a newer develop is expected to
								// deliver its own image.
								if (!(bool)dispatcherOperation.Result)
								{
									return;
								}
								if (this.ProcessType != DSFPreviewProcessType.Navigator)
								{
									List<DSFAFFrameInfo> afFrameInfoList = new List<DSFAFFrameInfo>();
									DSFUserSetImageCropInfo userSetCropInfo = new DSFUserSetImageCropInfo();
									if (DSFUtility.GetAFFrameInfoAndUserSetCropInfoFromSnapshot(inSnapshot, false, out afFrameInfoList, out userSetCropInfo) == 0u)
									{
										this.SetAFFrameInfo(afFrameInfoList);
										this.SetUserSetImageCropInfo(userSetCropInfo);
									}
								}
								// Only the result of the most recent full develop clears the
								// pending flag; strip develops pass context 0 and never match once
								// a full develop has run.
								lock (this.LatestCreateIDLock)
								{
									if (this.LatestCreateID == inTaskContext.ToInt32())
									{
										this.isPropertyChanging = false;
									}
								}
								// Unlike CreatePreviewImage, images delivered here are announced
								// with the second event argument true.
								this.PreviewCreateImage(inDataRef);
								this.EventPreviewReadyImage.Request(this.GetImageDevelopQuality(inDataRef), true);
								this.EventPreviewReadyImageEX.Request();
							}
							else
							{
								this.PreviewCacheInvalidImage(0, 0);
								this.EventPreviewReadyImage.Request(DSFDevelopQuality.High, true);
							}
							break;
						}
						case 4u:
							this.EventPreviewImageChanged.Request(inParam1);
							break;
						case 5u:
							this.EventPreviewPropertyChanged.Request(inParam1);
							break;
						// inParam2 non-zero marks the image invalid, and inParam1 is passed on
						// through EventPreviewReadyProperty.
						case 12u:
						{
							this.SetOriginalImageArea();
							this.IsInvalidImage = (inParam2 != 0UL);
							this.EventPreviewReadyProperty.Request(inParam1);
							break;
						}
						case 13u:
							this.EventPreviewSetupCompleted.Request();
							break;
						// Sets the pending flag, which forces the next scroll in
						// CreatePreviewImage to redraw fully.
						case 34u:
							this.isPropertyChanging = true;
							break;
						}
					}
					catch
					{
					}
					finally
					{
						// Exceptions from any case are swallowed, so a failed event cannot stop
						// the worker, and the three references are still released.
						releaseAction();
					}
				}, null, releaseAction))
				{
					// QueueUserWorkItem returned false, so the delegate will not run and the
					// references are released immediately.
					releaseAction();
				}
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Returns the native error or 0.
		/// </summary>
		public uint CancelPreviewProcessing()
		{
			uint err = 2u;
			uint result;
			if (IsError(err = DppMWCancelProcess(this.procHandle)))
			{
				result = err;
			}
			else
			{
				result = 0u;
			}
			return result;
		}

		/// <summary>
		/// Returns a referenced image that the caller must release: the input image itself, or for
		/// split layouts 2 and 3 at ratio code 2, the half this preview shows. On error the output
		/// is released and set to zero.
		/// </summary>
		public uint GetPartialImage(IntPtr inImage, out IntPtr outImage)
		{
			uint err = 0u;
			// The retain gives the caller its own reference even when no cropping happens.
			outImage = inImage;
			DppMWRetain(outImage);
			if (this.layoutType == 2u || this.layoutType == 3u)
			{
				DppImageInfo imageInfo;
				if (IsOK(err = DppMWGetImageInfo(inImage, out imageInfo)))
				{
					int developParameterPreviewRatio = this.GetDevelopParameterPreviewRatio();
					// Cropping needs a non-empty image and ratio code 2, that is fit view or
					// Navigator.
					if (imageInfo.width > 0u && imageInfo.height > 0u && developParameterPreviewRatio == 2)
					{
						DppRect cropRect = default(DppRect);
						DppSize inCropImageSize = default(DppSize);
						DppPoint inSrcPoint = default(DppPoint);
						// Layout 2 splits top and bottom. Example: height 1000 gives a start row
						// of 500 for index 0 and a height of 499 after the even-height decrement;
						// an odd height such as 1001 keeps 500. Layout 3 splits the width the same
						// way.
						if (this.layoutType == 2u)
						{
							if (this.previewIndex == 0u)
							{
								inSrcPoint.x = 0;
								inSrcPoint.y = (int)imageInfo.height / 2;
							}
							inCropImageSize.width = (int)imageInfo.width;
							inCropImageSize.height = (int)imageInfo.height / 2;
							if (imageInfo.height % 2u == 0u)
							{
								inCropImageSize.height = inCropImageSize.height - 1;
							}
						}
						else
						{
							if (this.previewIndex == 0u)
							{
								inSrcPoint.x = (int)imageInfo.width / 2;
								inSrcPoint.y = 0;
							}
							inCropImageSize.width = (int)imageInfo.width / 2;
							inCropImageSize.height = (int)imageInfo.height;
							if (imageInfo.width % 2u == 0u)
							{
								inCropImageSize.width = inCropImageSize.width - 1;
							}
						}
						cropRect.size = inCropImageSize;
						cropRect.point = inSrcPoint;
						IntPtr croppedImage = IntPtr.Zero;
						// If cropping fails, the full image reference stays in outImage and err
						// carries the native code.
						err = DppMWPartialImage(inImage, cropRect, out croppedImage);
						if (IsOK(err) && croppedImage != IntPtr.Zero)
						{
							// Retaining before releasing croppedImage below leaves exactly one
							// reference on the cropped image, now owned through outImage, while
							// the input image's extra reference is dropped.
							DppMWRetain(croppedImage);
							DppMWRelease(outImage);
							outImage = croppedImage;
							DppImageInfo croppedImageInfo;
							err = DppMWGetImageInfo(outImage, out croppedImageInfo);
						}
						DppMWRelease(croppedImage);
					}
				}
			}
			// Any error, including a failed image info read, gives the caller IntPtr.Zero and no
			// reference to release.
			if (IsError(err))
			{
				DppMWRelease(outImage);
				outImage = IntPtr.Zero;
			}
			return err;
		}

		/// <summary>
		/// Owned by this instance, read and replaced only under previewImageLock, and disposed
		/// whenever it is replaced.
		/// </summary>
		private Bitmap previewImage;

		/// <summary>
		/// Set once at the start of Dispose and never reset; IsDisposing reads it.
		/// </summary>
		private ManualResetEvent disposingEvent = new ManualResetEvent(false);

		/// <summary>
		/// Single worker thread for native events. The pool accepts only the event IDs listed, so
		/// they are every event PreviewProcessEvent handles.
		/// </summary>
		private DPPSingleThreadPool previewProcessEventExecuteThread = new DPPSingleThreadPool(new uint[] { 1u, 12u, 5u, 4u, 13u, 34u });

		/// <summary>
		/// Backing field for ProcessType; several methods read it directly instead of the property.
		/// </summary>
		private DSFPreviewProcessType processType;

		private bool enableCache;

		private DSFDispatcherObject dispatcherObject;

		private DppRGB highlightColor;

		private DppRGB shadowColor;

		/// <summary>
		/// True while a property change or full develop is pending; it forces full redraws on
		/// scroll. It is set and cleared both inside and outside LatestCreateIDLock.
		/// </summary>
		protected bool isPropertyChanging;

		public DSFEventRequestNotify<ulong> EventPreviewPropertyChanged;

		public DSFEventRequestNotify<ulong> EventPreviewReadyProperty;

		public DSFEventRequestNotify<ulong> EventPreviewImageChanged;

		/// <summary>
		/// The second argument is false only for an image that CreatePreviewImage got back directly
		/// from the native call; images cached elsewhere and invalid placeholders send true.
		/// </summary>
		public DSFEventRequestNotify<DSFDevelopQuality, bool> EventPreviewReadyImage;

		public DSFEventRequestNotify EventPreviewReadyImageEX;

		public DSFEventRequestNotify EventUpdateIsHDRSupport;

		public DSFEventRequestNotify EventPreviewSetupCompleted;

		/// <summary>
		/// Arguments are quality, then the horizontal strip, then the vertical strip, either of
		/// which may be null; the bitmaps are disposed after the request.
		/// </summary>
		public DSFEventRequestNotify<DSFDevelopQuality, Bitmap, Bitmap> EventPreviewSetScrollImage;

		public DSFEventRequestNotify EventPreviewSetScrollImageEX;

		private DSFPreviewWarningHighlightShadowInfo highlightShadowInfo = new DSFPreviewWarningHighlightShadowInfo();

		private DSFPreviewColorProfileInfo colorProfileInfo = new DSFPreviewColorProfileInfo();

		/// <summary>
		/// Set by zoomed snapshots and by crop-rotate calls, so it holds whichever of them ran
		/// last.
		/// </summary>
		protected DppSize imageFullSize;

		/// <summary>
		/// Crop rectangle cached together with isUserCrop by crop-rotate calls and
		/// SetCropRectangle.
		/// </summary>
		private DppRect validRect;

		private bool isUserCrop;

		/// <summary>
		/// Holds the HDR image only when PreviewCreateImage kept HDR output, otherwise null;
		/// guarded by imageObjectLock.
		/// </summary>
		private DSFImageObject imageObject;

		/// <summary>
		/// Static, so shared by all preview processes.
		/// </summary>
		private static uint _layoutType;

		private bool isHDRSupport;

		private Rectangle originalImageRect;

		private bool disposed;

		/// <summary>
		/// The lock objects are created once with the instance and never reassigned, so each lock
		/// always uses the same monitor.
		/// </summary>
		private volatile object previewImageLock = new object();

		protected volatile object LatestCreateIDLock = new object();

		private volatile object imageObjectLock = new object();

		private object originalImageRectLock = new object();
	}
}
