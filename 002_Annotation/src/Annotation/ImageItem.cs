/*
 * Holds one selectable entry that is either a bitmap or a tint color, along with its option type,
 * an optional identifier, a label and an active flag. The constructor used decides which of the
 * bitmap, color and id are filled in, and the rest keep their default values. Bitmap, options,
 * label and the active flag can be changed afterwards, but tint and id cannot.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Annotation
{
    public class ImageItem
    {
        private Bitmap m_bitmap;
        private Color m_color;

        private ImageOptions m_imageType;
        private Guid m_guid;
        private string m_caption;

        //------------------------------------------------------------
        public ImageItem(Bitmap bitmap, ImageOptions imageType)
        {
            this.m_bitmap = bitmap;
            this.m_imageType = imageType;
        }
        //------------------------------------------------------------
        public ImageItem(Color theColor, ImageOptions imageType)
        {
            // Bitmap stays null for a color entry, and Id keeps its default because only the
            // three-argument constructor sets it.
            this.m_color = theColor;
            this.m_imageType = imageType;
        }
        //------------------------------------------------------------
        public ImageItem(Bitmap bitmap, ImageOptions imageType, Guid guid)
        {
            this.m_bitmap = bitmap;
            this.m_imageType = imageType;
            this.m_guid = guid;
        }
        //------------------------------------------------------------
        private bool m_isActive = true;

        /// <summary>
        /// Entries start active, and only this setter changes that.
        /// </summary>
        public bool IsActive 
        {
            get { return m_isActive; }
            set { m_isActive = value; }
        }
        
        public Bitmap Bitmap
        {
            get { return m_bitmap; }
            set { m_bitmap = value; }
        }

        /// <summary>
        /// Read-only, so a tint can only come from the color constructor.
        /// </summary>
        public Color Tint
        {
            get { return m_color; }
        }

        internal ImageOptions Options
        {
            get { return m_imageType; }
            set { m_imageType = value; }
        }

        public Guid Id
        {
            get { return m_guid; }
        }

        public string Label
        {
            // Null until assigned, because no constructor sets it.
            get { return m_caption; }
            set { m_caption = value; }
        }

    }//end-of-class
}//end-of-namespace
