/*
 * Stands in for a VuMark instance image as an empty RGBA8888 image with zero size and no buffer.
 */
using System;

namespace Vuforia.Internal.Simulator
{
	/// <summary>
	/// A simulated image.
	/// </summary>
	///
	/// @ingroup ADVANCED
	///
	internal class VuSimulatedImage : IVuImage
	{
		private VuImageInfo? mImageInfo;
		
		public VuImageInfo ImageInfo
		{
			get
			{
				if (!mImageInfo.HasValue)
				{
					throw new Exception("Simulated image has been disposed.");
				}
				return mImageInfo.Value;
			}
		}

		/// <summary>
		/// Width, Height and PixelFormat all read through ImageInfo, so they throw whenever
		/// mImageInfo has no value.
		/// </summary>
		public int Width => ImageInfo.width;

		public int Height => ImageInfo.height;

		public VuImagePixelFormat PixelFormat => ImageInfo.format;

		public VuSimulatedImage()
		{
			mImageInfo = new VuImageInfo
			{
				buffer = IntPtr.Zero,
				bufferHeight = 0,
				bufferSize = 0,
				bufferWidth = 0,
				format = VuImagePixelFormat.RGBA8888,
				height = 0,
				width = 0,
				stride = 0
			};
		}

		public void Dispose()
		{

		}
	}
}
