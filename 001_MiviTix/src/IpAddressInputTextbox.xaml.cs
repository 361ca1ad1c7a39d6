using System.Windows.Controls;

namespace MiviTix
{
    /// <summary>
    /// Four octet boxes of an IPv4 address.
    /// </summary>
    public partial class IpAddressInputTextbox : UserControl
    {
        public IpAddressInputTextbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The octets joined with dots; an empty control reads "...". Setting it fills the octets
        /// from a dotted address (null clears them).
        /// </summary>
        public string Address
        {
            get { return string.Join(".", txtOctet1.Text.Trim(), txtOctet2.Text.Trim(), txtOctet3.Text.Trim(), txtOctet4.Text.Trim()); }
            set
            {
                string[] octets = (value + "...").Split('.');
                txtOctet1.Text = octets[0];
                txtOctet2.Text = octets[1];
                txtOctet3.Text = octets[2];
                txtOctet4.Text = octets[3];
            }
        }
    }
}
