/*
 * Grid cell view model holding a text and a boolean icon state, each raising a change notification
 * only when its value changes. It never calls Save, and RefreshView does nothing, so it only
 * carries display state for its cell.
 */
using System;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Description of GraphicalStateViewModel.
    /// </summary>
    public class GraphicalStateViewModel : DataGridBaseViewModel
    {
        private string _contentStr;
        private bool _iconState;

        public string ContentStr
        {
            get
            {
                return this._contentStr;
            }
            set
            {
                // object.Equals treats two nulls as equal and accepts a null on either side.
                if (!object.Equals(this._contentStr, value))
                {
                    this._contentStr = value;
                    this.Notify("ContentStr");
                }
            }
        }

        /// <summary>
        /// Read-only; returns the same backing text as ContentStr.
        /// </summary>
        public string ContentWidthUnit
        {
            get
            {
                return this._contentStr;
            }
        }

        public bool IconState
        {
            get
            {
                return this._iconState;
            }
            set
            {
                if (!object.Equals(this._iconState, value))
                {
                    this._iconState = value;
                    this.Notify("IconState");
                }
            }
        }

        /// <summary>
        /// Starts with empty text and the icon state false.
        /// </summary>
        public GraphicalStateViewModel(Uri recordUri, RowDataViewModel row, int column)
            : base(recordUri, row, column)
        {
            this._contentStr = string.Empty;
            this._iconState = false;
        }

        public GraphicalStateViewModel(Uri recordUri, RowDataViewModel row, int column, string content, bool state)
            : base(recordUri, row, column)
        {
            // Fields are set directly, so construction raises no notifications.
            this._contentStr = content;
            this._iconState = state;
        }

        public override void RefreshView()
        {
        }
    }
}
