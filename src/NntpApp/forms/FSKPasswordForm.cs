using System;
using System.Windows.Forms;

namespace NntpApp.forms
{
	public class FSKPasswordForm : Form
	{
	}
}
