using NextStep;
using NextStep.Definitions;

namespace	TelnoNo.DataModel {

	// the source can be any one of multiple formats.  Internally we store the image
	// as an NSImage.

	public class DesignerImage : Designer2DGraphic
	{
		/// <summary>
		/// Untransformed source image, retained by setImage.
		/// </summary>
		private NSImage _image = null;
		/// <summary>
		/// May be the same object as _image when no resize is needed; release it only when the two
		/// differ.
		/// </summary>
		private NSImage _cachedImage = null;

		private bool	_flippedHorizontally = false;
		private bool	_flippedVertically = false;

		// Keys used for storage and retrieval
		NSString	DesignerImageContentsKey		= "Image";
		NSString	DesignerFlippedHorizontallyKey	= "FlippedHorizontally";
		NSString	DesignerFlippedVerticallyKey	= "FlippedVertically";

		public override NSObject init() {
			base.init();

			_image = null;
			_cachedImage = null;

			return (this);
		}//end init


		public override void dealloc() {
			// Only release the cached transformed image when it is not the original image itself.
			if (((bool) _cachedImage) && (_image != _cachedImage)) 
				_cachedImage.release();

			if ((bool) _image)
				_image.release();

			base.dealloc();
		}//end dealloc


		// In addition to the samle behavior as DesignerGraphic, we allso need to cache the transformed image
		// and set that size/
		public override NSObject copyWithZone(NSZone zone) {
			NSObject graphic = base.copyWithZone(zone); 

			((DesignerImage) graphic).setImage(image());
			((DesignerImage) graphic).setFlippedHorizontally(flippedHorizontally());
			((DesignerImage) graphic).setFlippedVertically(flippedVertically());

			return graphic;
		} //end copyWithZone



		public void _clearCachedImage() {
			// Guards against releasing _image through the shared reference when the cache points
			// at it.
			if (((bool) _cachedImage) && (_cachedImage != _image))
				_cachedImage.release();

			_cachedImage = null;
		}//end _clearCachedImage


		// Accessor functions


		// Sets the image that is being displayed by this object.
		public void setImage(NSImage image) {
			if (image != _image) {
				DesignerDocument document;
				NSUndoManager undoManager;
				// Registers the old image for undo in every document that holds this graphic.
				int listCount = _documents.count();

				while (listCount-- > 0) {
					document = (DesignerDocument) _documents.objectAtIndex(listCount);
					undoManager = document.undoManager();

					undoManager.prepareWithInvocationTarget(this, new object[] { _image });
				}//end cycle through documents

				if ((bool) _image)
					_image.release();

				_image = image;

				// Retain the new image before dropping the cache so the cache never holds a
				// released image.
				if ((bool) _image)
					_image.retain();

				_clearCachedImage();

				didChange();
			}//end image is different than the assigned one
		}//end setImage


		public NSImage image() {
			return _image;
		}//end image


		public NSImage transformedImageInView(IDesignerRenderingProtocol view) {
			if (_cachedImage == null) {
				DPRect myBounds;
				NSImage myImage;
				NSSize actualSize;

				myBounds = bounds2DInView(view);
				myImage = image();
				if (myImage == null)
					return _cachedImage;
				actualSize = myImage.size();

				// If the bounds already match the native size, the original is shared rather than
				// copied, unless a flip is set, in which case a transformed copy is drawn.
				if (!flippedHorizontally() && !flippedVertically() && Methods_di.DPEqualSizes(myBounds.size, Methods_di.DPConvertNSToDPSize(actualSize))) {
					// real simple... clearCachedImage just resets this
					_cachedImage = _image;
				} else if (!Methods_di.DPIsEmptyRect(myBounds)) {
					bool flippedHorizontally = this.flippedHorizontally();
					bool flippedVertically = this.flippedVertically();

					_cachedImage = (new NSImage()).initWithSize(Methods_di.DPConvertDPToNSSize(myBounds.size));

					_cachedImage.lockFocus();

					if ((flippedHorizontally == true) || (flippedVertically == true)) {
						NSAffineTransform transform;

						transform = NSAffineTransform.transform();
						transform.scaleXBy(flippedHorizontally ? -1.0f : 1.0f, flippedVertically ? -1.0f : 1.0f);
						// The negative scale mirrors about the origin; shifting by minus the width
						// or height moves the drawing back into the visible rectangle. Example: a
						// width of 50 flipped maps x in 0..50 to -50..0, and translating by -50
						// brings it back to 0..50.
						transform.translateXsBy(flippedHorizontally ? (float) - Methods_di.DPWidth(myBounds) : 0.0f, flippedVertically ? (float) - Methods_di.DPHeight(myBounds) : 0.0f);
						transform.concat();
					}//end transform is necessary


					myImage.bestRepresentationForDevice((NSDictionary) null).drawInRect(Methods_NS.NSMakeRect(0.0, 0.0, Methods_di.DPWidth(myBounds), Methods_di.DPHeight(myBounds)));

					_cachedImage.unlockFocus();
				}//end not empty
			}//end not _cachedImage

			return _cachedImage;
		}//end transformedImageInView


		public void setFlippedHorizontally(bool flag) {
			if (_flippedHorizontally != flag) {
				DesignerDocument document;
				NSUndoManager undoManager;
				int documentCount = _documents.count();

				while (documentCount-- > 0) {
					document = (DesignerDocument) _documents.objectAtIndex(documentCount);
					undoManager = document.undoManager();

					undoManager.prepareWithInvocationTarget(this, new object[] { _flippedHorizontally });
				}//end cycle through documents

				_flippedHorizontally = flag;

				_clearCachedImage();

				didChange();
			}//end flag different from internal state
		}//end setFlippedHorizontally


		public bool flippedHorizontally() {
			return _flippedHorizontally;
		}//end flippedHorizontally


		public void setFlippedVertically(bool flag) {
			if (_flippedVertically != flag) {
				DesignerDocument document;
				NSUndoManager undoManager;
				int documentCount = _documents.count();

				while (documentCount-- > 0) {
					document = (DesignerDocument) _documents.objectAtIndex(documentCount);
					undoManager = document.undoManager();

					undoManager.prepareWithInvocationTarget(this, new object[] { _flippedVertically });
				}//end cycle through documents

				_flippedVertically = flag;

				_clearCachedImage();

				didChange();
			}//end flag different than internal state

		}//end setFlippedVertically


		public bool flippedVertically() {
			return _flippedVertically;
		}//end flippedVertically


		// same behavior as the DesignerText class
		public override void flipHorizontally() {
			setFlippedHorizontally(!flippedHorizontally());
		}//end flipHorizontally


		// same behavior as the DesignerText class
		public override void flipVertically() {
			setFlippedVertically(!flippedVertically());
		}//end flipVertically


		// accessor functions

		public void set2DBounds(DPRect bounds2D, IDesignerRenderingProtocol view) {
			// Only a size change invalidates the cache; a move keeps it.
			if (!Methods_di.DPEqualSizes(bounds2DInView(view).size, bounds2D.size))
				_clearCachedImage();

			base.set2DBounds_andInvalidateInView(bounds2D, view);
		}//end set2DBounds


		// image is always filled
		public override bool drawsStroke() {
			return false;
		}//end drawsStroke


		// image is always filled
		public override bool canDrawStroke() {
			return false;
		}//end canDrawStroke


		// not used
		public void drawInView(NSObject view, RenderingFlags renderWith) { }//end drawInView


		// same as DesignerText behavor
		public override DPRect naturalSizeInView(IDesignerRenderingProtocol view) {
			DPRect myBounds = bounds2DInView(view);

			NSImage myImage = image();

			// if myImage is null, map it to something looking wrong
			// so that the owner would know that there is something wrong.
			// graphic is rotated back to default, etc.
			DPSize mySize = Methods_di.DPConvertNSToDPSize(((bool)myImage) ? myImage.size() : Methods_NS.NSMakeSize(10.0, 10.0));
			myBounds.size = mySize;

			// Natural size also clears both flips, and each clear registers an undo.
			setFlippedHorizontally(false);
			setFlippedVertically(false);

			return myBounds;
		}//end naturalSizeInView


		//filing in and out
		// it is the responsibility of the document to call this method when saving
		public override NSMutableDictionary propertyListRepresentation() {
			NSMutableDictionary myDictionary = base.propertyListRepresentation();

			myDictionary.setObject(NSArchiver.archivedDataWithRootObject(image()), DesignerImageContentsKey);
			// Flags are stored as the strings "YES" and "NO"; on load any value other than "YES"
			// reads as false.
			myDictionary.setObject(flippedHorizontally() ? "YES" : "NO", DesignerFlippedHorizontallyKey);
			myDictionary.setObject(flippedVertically() ? "YES" : "NO", DesignerFlippedVerticallyKey);

			return myDictionary;
		}//end propertyListRepresentation


		// it is the responsibility of the document to call this method when opening up
		public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document) {
			base.initFromPropertyListRepresentation(dict, document);

			NSObject rep;

			if ((rep = ((NSDictionary) dict).objectForKey(DesignerImageContentsKey)) != null)
				setImage((NSImage) NSUnarchiver.unarchiveObjectWithData((NSData) rep));

			if ((rep = ((NSDictionary) dict).objectForKey(DesignerFlippedHorizontallyKey)) != null)
				setFlippedHorizontally(((NSString) rep).isEqualToString("YES"));

			if ((rep = ((NSDictionary) dict).objectForKey(DesignerFlippedVerticallyKey)) != null)
				setFlippedVertically(((NSString) rep).isEqualToString("YES"));

			// The setters above have already cleared the cache; this resets it once more after
			// loading.
			_cachedImage = null;

			return this;
		}//end initFromPropertyListRepresentation


		public void setImageFile(NSString filePath) {
			// Just in case it's not..?
			filePath = filePath.stringByStandardizingPath();
			// just in case of legacy behaviour:
			filePath = filePath.stringByExpandingTildeInPath();

			NSImage image = (NSImage) (new NSImage()).initWithContentsOfFile(filePath);

			if ((bool) image) {
				setImage(image);
				// setImage retains the image, so the reference from init is released here.
				image.release();
			}//end image !=null
		}//end setImageFile


		// no image source location is kept
		public NSString imageFile() {
			// The source path is not kept, so an empty string is always returned.
			return Constants_NS.EmptyString;
		}//end imageFile

	}//end DesignerImage
}//end namespaec
