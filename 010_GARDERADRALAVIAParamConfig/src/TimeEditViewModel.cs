/*
 * A grid cell view model for editing a time value as text in a given format. Text set through
 * ContentStr is checked by a TimeVerify built from the constructor's format. Valid text is parsed
 * and stored again in that format and DateTimeChanged is raised, while invalid text is discarded.
 */
using System;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class TimeEditViewModel : DataGridBaseViewModel
    {
          private string _time;
          private string _format;
          private TimeVerify _verify;


          /// <summary>
          /// 
          /// </summary>
          /// <param name="recordUri"></param>
          /// <param name="row"></param>
          /// <param name="column"></param>
          /// <param name="format"></param>
          public TimeEditViewModel(Uri recordUri, RowDataViewModel row, int column, string format)
              : base(recordUri, row, column)
          {
              // The cell starts at eight o'clock until a valid value is set.
              _time = "08:00:00";
              _format = format;
              _verify = new GARDERA.DRALAVIA.ControlLibrary.TimeVerify(_format);
          }

          public string ContentStr
          {
              get
              {
                  return _time;
              }

              set
              {
                  if (_time != value)
                  {
                      // Invalid input leaves _time unchanged but still sends the notifications, so
                      // the bound box shows the previous valid time again. Valid input is
                      // normalised: with format "HH:mm:ss", the text "8:5:3", if accepted, is
                      // stored as "08:05:03".
                      bool isValid = _verify.CheckValidation(value);
                      if (isValid)
                      {
                          _time = DateTime.Parse(value).ToString(_format);
                      }
                      Notify("ContentStr");
                      Notify("ContentWidthUnit");
                      //触发时间改变事件
                      if (isValid)
                      {
                          // Raised only after the notifications, so handlers read the new text.
                          RaiseEvent(DateTimeChanged, null);
                      }
                  }
              }
          }

          public string ContentWidthUnit
          {
              get
              {
                  return _time;
              }
          }

          public string Format
          {
              get
              {
                  return _format;
              }
              set
              {
                  if(_format!=value)
                  {
                      // Only stores and announces the new format. The next valid ContentStr is
                      // written with it.
                      _format = value;
                      Notify("Format");
                  }
              }
          }

        #region 事件

        public event EventHandler<EventArgs> DateTimeChanged;

        /// <summary>
        ///  触发事件
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="arg"></param>
          private void RaiseEvent(EventHandler<EventArgs> handler, EventArgs arg)
          {
              if (handler != null)
              {
                  handler(this, arg);
              }
          }
        #endregion

          private void CheckValidate()
          {
              // Marks the cell in error when the stored text fails the verifier.
              IsError = !_verify.CheckValidation(_time);
          }

          public void SetSynchronousWithPc(bool isSynchronous)
          {
          }

          public override void RefreshView()
          {
              
          }
    }
}
