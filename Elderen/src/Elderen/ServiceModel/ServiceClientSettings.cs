/*
 * Holds WCF client connection settings as observable, XML-serializable properties: open, send and
 * receive timeouts in seconds, a message size limit, an async HTTP flag and a bearer token. Every
 * setter except BearerToken raises PropertyChanged. GetEncodedSettings writes the instance as XML
 * with XmlSerializer, and Create reads such a string back into a new instance.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;

namespace Elderen.ServiceModel
{
    public class ServiceClientSettings:INotifyPropertyChanged
    {
        private int _openTimeoutSeconds;
        private int _sendTimeoutSeconds;
        private int _receiveTimeoutSeconds;
        private int _maxReceivedMessageSize;
        private string _bearerToken;
        private bool _useAsyncHttpStack = true;

        public ServiceClientSettings()
        {
            // Defaults are 60 s to open, 600 s to send and receive, and 32 * 1024 * 1024 =
            // 33,554,432 bytes for the message size. UseAsyncHttpStack starts true from its field
            // initializer.
            OpenTimeoutSeconds = 60;
            SendTimeoutSeconds = 600;
            ReceiveTimeoutSeconds = 600;
            MaxReceivedMessageSize = 32 * 1024 * 1024;
        }

        /// <summary>
        /// Copies every setting except BearerToken, which stays null in the copy; src must not be
        /// null.
        /// </summary>
        public ServiceClientSettings(ServiceClientSettings src)
        {
            OpenTimeoutSeconds = src.OpenTimeoutSeconds;
            SendTimeoutSeconds = src.SendTimeoutSeconds;
            ReceiveTimeoutSeconds = src.ReceiveTimeoutSeconds;
            MaxReceivedMessageSize = src.MaxReceivedMessageSize;
            UseAsyncHttpStack = src.UseAsyncHttpStack;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool UseAsyncHttpStack
        {
            get { return _useAsyncHttpStack; }
            set
            {
                _useAsyncHttpStack = value;
                NotifyPropertyChanged("UseAsyncHttpStack");
            }
        }

        /// <summary>
        /// MaxReceivedMessageSize and MaxBufferSize are one value under two names. Both read and
        /// write _maxReceivedMessageSize, and setting either raises change notifications for both.
        /// </summary>
        public int MaxReceivedMessageSize
        {
            get { return _maxReceivedMessageSize; }
            set
            {
                _maxReceivedMessageSize = value;
                NotifyPropertyChanged("MaxBufferSize");
                NotifyPropertyChanged("MaxReceivedMessageSize");
            }
        }

        public int MaxBufferSize
        {
            get { return _maxReceivedMessageSize; }
            set
            {
                _maxReceivedMessageSize = value;
                NotifyPropertyChanged("MaxBufferSize");
                NotifyPropertyChanged("MaxReceivedMessageSize");
            }
        }

        public int ReceiveTimeoutSeconds
        {
            get { return _receiveTimeoutSeconds; }
            set
            {
                _receiveTimeoutSeconds = value;
                NotifyPropertyChanged("ReceiveTimeoutSeconds");
            }
        }

        public int SendTimeoutSeconds
        {
            get { return _sendTimeoutSeconds; }
            set
            {
                _sendTimeoutSeconds = value;
                NotifyPropertyChanged("SendTimeoutSeconds");
            }
        }

        public int OpenTimeoutSeconds
        {
            get { return _openTimeoutSeconds; }
            set
            {
                _openTimeoutSeconds = value;
                NotifyPropertyChanged("OpenTimeoutSeconds");
            }
        }

        /// <summary>
        /// Unlike the other properties, setting the token raises no PropertyChanged. Because it is
        /// public, GetEncodedSettings still writes it.
        /// </summary>
        public string BearerToken
        {
            get
            {
                return _bearerToken;
            }
            set
            {
                _bearerToken = value;
            }
        }

        /// <summary>
		/// Создает экземпляр из строки, которая была создана методом GetEncodedSettings
		/// </summary>
		/// <param name="encodedSettings">Строка</param>
		/// <returns>Созданный объект</returns>
		public static ServiceClientSettings Create(string encodedSettings)
        {
            ServiceClientSettings result = new ServiceClientSettings();

            // Null or empty input yields the defaults from the parameterless constructor, while
            // input that fails to deserialize yields null, so callers must handle both outcomes.
            if (String.IsNullOrEmpty(encodedSettings))
            {
                return result;
            }

            try
            {
                // XmlSerializer runs the parameterless constructor first, so elements missing from
                // the XML keep their default values.
                XmlSerializer serializer = new XmlSerializer(typeof(ServiceClientSettings));
                var reader = new StringReader(encodedSettings);
                result = serializer.Deserialize(reader) as ServiceClientSettings;
            }
            catch (Exception)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Создает строку, которую можно использовать вовремя передачи информации о параметрах сервиса 
        /// </summary>
        /// <returns>Кодированная строка</returns>
        public string GetEncodedSettings()
        {
            var serializer = new XmlSerializer(typeof(ServiceClientSettings));
            var writer = new StringWriter();
            // The output includes both a MaxReceivedMessageSize and a MaxBufferSize element, which
            // carry the same number, plus the bearer token when it is set.
            serializer.Serialize(writer, this);
            writer.Close();
            return writer.ToString();
        }

    }

}
