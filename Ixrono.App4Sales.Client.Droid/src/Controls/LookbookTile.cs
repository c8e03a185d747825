/*
 * Shows a LookbookItem as a square tile with its name and an image. The image URL comes from the
 * lookbook service, keyed by EditionId for editions and MoodPictureId otherwise. Click and long
 * click both run the item's OnClick through one ClickHandler guard. OnMeasure forces the tile to
 * the item's Size in both directions.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Handlers;
using Ixrono.App4Sales.Client.Droid.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Controls
{
	public class LookbookTile : RelativeLayout
	{
		ResizableImageView _imageView;
		TextView _textView;
		LookbookItem _item;
		/// <summary>
		/// The static initialiser resolves the service when the class is first used, so the
		/// MvvmCross container must be ready before any tile exists.
		/// </summary>
		static ILookbookService _lookBookService = MvvmCross.Mvx.IoCProvider.Resolve<ILookbookService>();

		public LookbookTile(Context context) : this(context, null)
		{
		}

        public LookbookTile(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			FocusableInTouchMode = true;

			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(Resource.Layout.LookbookTile, this);

			_imageView = FindViewById<ResizableImageView>(Resource.Id.image);
			_textView = FindViewById<TextView>(Resource.Id.name);

		    // One handler per tile, shared by click and long click so both go through the same
		    // guard.
		    var clickHandler = new ClickHandler();
            _imageView.Click += (sender, e) => clickHandler.PreventDoubleClick(Item?.OnClick);
            _imageView.LongClick += (sender, e) => clickHandler.PreventDoubleClick(Item?.OnClick);
		}

		public LookbookItem Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
				// Assigning null leaves the previous name and image in place.
				if (_item != null)
				{
					_textView.Text = _item.DisplayName;
					_imageView.CustomWidth = _item.Size;
					_imageView.CustomHeight = _item.Size;

					var imageUrl = _lookBookService.GetImageUrl(_item.IsEdition ? _item.EditionId.ToString() : _item.MoodPictureId.ToString(), _item.IsEdition);
					if (!string.IsNullOrWhiteSpace(imageUrl))
					{
						_imageView.Visibility = Android.Views.ViewStates.Visible;
						var glideOptions = new Com.Bumptech.Glide.Request.RequestOptions()
						.InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None)
						.SkipMemoryCache(true);
						GlideExtensions.LoadImage(Context, imageUrl, _imageView, glideOptions);
					}
					else
					{
						// Invisible keeps the image's space, so the tile keeps its size without a
						// picture.
						_imageView.Visibility = ViewStates.Invisible;
						_imageView.ImageUrl = null;
					}
				}
			}

		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			// Overrides the parent's measure spec: an item with Size 200 makes the tile 200 by 200
			// pixels, whatever space was offered.
			if (Item != null)
				SetMeasuredDimension(Item.Size, Item.Size);
		}

	}

}
