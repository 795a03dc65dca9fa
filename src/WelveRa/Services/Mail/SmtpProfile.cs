/*
 * Holds the SMTP server settings and the sender address as serialized fields set in the scene,
 * exposed read-only through ISmtpProfile.
 */
using System;
using UnityEngine;

namespace WelveRa.Services.Mail
{
    /// <summary>
    /// SMTP server settings and the sender address, set in the scene.
    /// </summary>
    [Serializable]
    public sealed class SmtpProfile : ISmtpProfile
    {
        [SerializeField] private string _host;
        /// <summary>
        /// Used as the starting value when the profile is created in the inspector or through the
        /// parameterless constructor.
        /// </summary>
        [SerializeField] private int _port = 25;
        [SerializeField] private bool _enableSsl;
        [SerializeField] private string _senderAddress;

        /// <summary>
        /// Declaring the full constructor removes the implicit parameterless one, so this one keeps
        /// new SmtpProfile() and default construction available.
        /// </summary>
        public SmtpProfile()
        {
        }

        public SmtpProfile(string host, int port, bool enableSsl, string senderAddress)
        {
            _host = host;
            _port = port;
            _enableSsl = enableSsl;
            _senderAddress = senderAddress;
        }

        public string Host
        {
            get { return _host; }
        }

        public int Port
        {
            get { return _port; }
        }

        public bool EnableSsl
        {
            get { return _enableSsl; }
        }

        public string SenderAddress
        {
            get { return _senderAddress; }
        }
    }
}
