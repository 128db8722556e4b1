/*
 * Turns TcpClient.BeginConnect into a blocking connect that ends on a timeout or a cancellation
 * token. Each Connect call resets the shared flag, error and event, starts BeginConnect with
 * ConnectCallback, and waits on _connectTimeoutEvent. The callback records success or the failure
 * and sets the event. CheckConnectingResult then throws the recorded error, or a default one when
 * nothing connected. Because this state is shared, one instance handles one connection attempt at
 * a time, and Dispose releases the event.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Globalization;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{

    internal class TcpClientConnectHelper:IDisposable  
    {
        private ManualResetEvent _connectTimeoutEvent;    //TCP连接超时事件
        private volatile bool _isConnected;               //是否已经连接上
        private Exception _connectError;                  //连接过程中发生的异常
        private String _currentCulture = "zh";

        public TcpClientConnectHelper(String cultureName)
        {
            _currentCulture = cultureName;
            _connectTimeoutEvent = new ManualResetEvent(false);
        }
        /// <summary>
        /// 连接远端主机
        /// </summary>
        /// <param name="tcpClient"></param>
        /// <param name="settings">连接参数</param>
        /// <param name="timeout">连接超时</param>
        public void Connect(TcpClient tcpClient, EthernetSettings settings, int timeout)
        {
            PrepareForConnecting();
            tcpClient.BeginConnect(settings.IpAddr, settings.Port, new AsyncCallback(ConnectCallback), tcpClient);
            // The wait result is ignored. If the callback has not yet run when the timeout passes,
            // _isConnected is still false and the TimeoutException is thrown.
            _connectTimeoutEvent.WaitOne(timeout, false);
            CheckConnectingResult(new TimeoutException(Resources.Exception_ConnectTimeout));
        }

        /// <summary>
        /// 连接远端主机
        /// </summary>
        /// <param name="tcpClient"></param>
        /// <param name="settings">连接参数</param>
        /// <param name="token">连接过程同步取消标记</param>
        public void Connect(TcpClient tcpClient, EthernetSettings settings, CancellationToken token)
        {
            PrepareForConnecting();
            // Setting the event on cancellation is what wakes the unbounded wait below.
            token.Register(() =>
            {
                if (_connectTimeoutEvent != null)
                {
                    _connectTimeoutEvent.Set();
                }
            });
            tcpClient.BeginConnect(settings.IpAddr, settings.Port, new AsyncCallback(ConnectCallback), tcpClient);
            _connectTimeoutEvent.WaitOne();
            // Cancellation wins: OperationCanceledException is thrown even if the connection
            // completed at the same moment.
            token.ThrowIfCancellationRequested();
            CheckConnectingResult(new OperationCanceledException());
        }

        private void PrepareForConnecting()
        {
            _connectTimeoutEvent.Reset();
            _isConnected = false;
            _connectError = null;
        }

        private void CheckConnectingResult(Exception defaultError)
        {
            if (!_isConnected)
            {
                if (_connectError != null)
                {
                    throw _connectError;
                }
                else
                {
                    throw defaultError;
                }
            }
            
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            // The callback runs on another thread, so it sets an English culture there for the
            // English setting, which makes the resource message below English. For other culture
            // names the thread's culture is left unchanged.
            if (_currentCulture.Equals("en"))
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            }
            try
            {
                TcpClient client = ar.AsyncState as TcpClient;
                if (client != null)
                {
                    client.EndConnect(ar);
                    _isConnected = true;
                }
            }
            catch (Exception ex)
            {
                // Socket and timeout failures, whether direct or wrapped once, are all reported as
                // the same TimeoutException. Any other exception is kept as is.
                if (ex is SocketException
                    || ex.InnerException is SocketException
                    || ex is TimeoutException
                    || ex.InnerException is TimeoutException)
                {
                    _connectError = new TimeoutException(Resources.Exception_ConnectTimeout);
                }
                else
                {
                    _connectError = ex;
                }
            }
            finally
            {
                // Set in every outcome so that the waiting Connect always wakes. The null check
                // covers an event already released by Dispose.
                if (_connectTimeoutEvent != null)
                {
                    _connectTimeoutEvent.Set();
                }
            }
        }

        public void Dispose()
        {
            // After Dispose the event field is null, so a later Connect throws
            // NullReferenceException.
            _connectTimeoutEvent.Dispose();
            _connectTimeoutEvent = null;
        }
    }
}
