using System;
using System.Windows.Forms;

namespace NntpApp.nntp.chat
{
	public class ChatSetWelcomeForm : Form
	{
	}
}
