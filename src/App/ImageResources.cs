/*
 * Each field is its own blank Bitmap of the size its name ends in, in pixels, made once when the
 * class is initialised and shared by every caller; Exit has only the 32-pixel size.
 */
using System.Drawing;

namespace App
{
	/// <summary>
	/// Ribbon images: blank placeholders until the art ships.
	/// </summary>
	internal static class ImageResources
	{
		/// <summary>
		/// No two fields share an instance, even at equal sizes, so disposing one image leaves the
		/// others drawable.
		/// </summary>
		public static readonly Image New_16x16 = new Bitmap(16, 16);
		public static readonly Image New_32x32 = new Bitmap(32, 32);
		public static readonly Image Open_16x16 = new Bitmap(16, 16);
		public static readonly Image Open_32x32 = new Bitmap(32, 32);
		public static readonly Image ManageSystem_16x16 = new Bitmap(16, 16);
		public static readonly Image ManageSystem_32x32 = new Bitmap(32, 32);
		public static readonly Image Delete_16x16 = new Bitmap(16, 16);
		public static readonly Image Delete_32x32 = new Bitmap(32, 32);
		public static readonly Image Info_16x16 = new Bitmap(16, 16);
		public static readonly Image Info_32x32 = new Bitmap(32, 32);
		public static readonly Image Help_16x16 = new Bitmap(16, 16);
		public static readonly Image Help_32x32 = new Bitmap(32, 32);
		public static readonly Image Exit_32x32 = new Bitmap(32, 32);
	}
}
