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
        /// The octets joined with dots; an empty control reads "...".
        /// </summary>
        public string Address
        {
            get { return string.Join(".", txtOctet1.Text.Trim(), txtOctet2.Text.Trim(), txtOctet3.Text.Trim(), txtOctet4.Text.Trim()); }
        }
    }
}
