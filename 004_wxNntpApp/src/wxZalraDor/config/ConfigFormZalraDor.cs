/*
 * Maps ConfigFormZalrador onto ConfigForm, inheriting all of that base's behavior and adding
 * nothing of its own.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx = global::wx;
using controls = NntpApp.controls;
using System.Windows.Forms.Customization;
using wxNntpAppCommon.config;
using ZalraDor.config;




namespace wxZalraDor.config
{
    [CustomizationAttribute(typeof(ZalraDor.config.ConfigFormZalrador))]
    public class ConfigFormZalraDor : ConfigForm
    {
    }
}
