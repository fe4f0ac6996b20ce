/*
 * Holds a chat user's login, nickname, chatrooms text and date.
 */
using System;

namespace NntpApp.nntp.chat
{
 public class ChatAdminUser
 {
  public string Login;
  public string Nickname;
  public string Chatrooms;
  public DateTime Date;
 }
}
