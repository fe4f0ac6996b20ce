/*
 * Fetches one pending chat file over an RpcClient and writes it to a local path; the constructor
 * runs call() through ThreadUtil.StartThread. call() asks the server via GetAcceptFile for a file,
 * reports its name, size and sender through SetFileInfo, then sends its accept state until
 * SetAccept or DoCancel changes it. Once the user accepts, it reads method codes and writes each
 * received chunk to dstFile. Status fields are pushed to SetStatus as snapshots only when they
 * change, and the final status always has Finished set.
 */
using System;
using System.IO;
using System.Threading;

using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp.chat
{
 public class ChatFileReceiver
 {
  #region Inner types 
  public class FileInfo
  {
   public string Filename;
   public long Filesize;
   public string SrcUser;
  }

  public class Status
  {
   public string Message;
   public bool Error; 
   public int Percent;
   public bool Finished;
  }
  #endregion

  #region Constants

  /// <summary>
  /// State codes sent to the server on each handshake pass; getState returns 0 while the user has
  /// not decided.
  /// </summary>
  private const int STATE_RECEIVING=1;
  private const int STATE_CANCELLED=2;
  private const int STATE_WAITING_ACCEPT=3;

  /// <summary>
  /// The receive loop acts only on SEND_FILEPART, REQ_WAIT and FILE_COMPLETE; any other code sends
  /// it round again.
  /// </summary>
  private const int REQ_MORE_DATA=4;
  private const int REQ_STOP=5;
  private const int REQ_WAIT=6;
  private const int END_OF_FILE=7;
  private const int SEND_FILEPART=8;
  private const int FILE_COMPLETE=9;
  private const int FILE_INCOMPLETE=10;

  #endregion

  #region Locals

  private static readonly XResource strings;

  private RpcClient client;
  protected volatile bool cancel;
  private volatile bool accept;
  private volatile string dstFile;
  private Stream dstStream;

  private string message;
  private bool error;
  private int percent;
  private bool finished;
  #endregion

  static ChatFileReceiver()
  {
   strings=new XResource("nntp/chat/ChatFileReceiver");
  }

  public ChatFileReceiver()
  {
   client=null;
   cancel=false;
   accept=false;
   dstFile=null;
   dstStream=null;

   message="";
   error=false;
   percent=0;
   finished=false;

   ThreadUtil.StartThread("ChatFileReceiver",new ThreadStart(call));
  }

  private void call()
  {
   try 
   {
    //Call to server.
    if (!createClient())
    {
     return;
    }

    client.Call("GetAcceptFile",false);
    client.CheckError();

    bool hasFile=client.str.GetBool();
    if (!hasFile)
    {
     return;
    }

    FileInfo info=new FileInfo();
    info.Filename=client.str.GetString();
    info.Filesize=client.str.GetLong();
    info.SrcUser=client.str.GetString();

    SetFileInfo(info);

    // Each pass sends the current state code, then waits up to 1000 ms or until SetAccept or
    // DoCancel pulses.
    while (true)
    {
     int res=getState();
     client.str.SendInt(res);
     client.str.Flush();

     if (res==STATE_CANCELLED) 
     {
      return;//Terminal exit point. 
     }
     else if (res==STATE_RECEIVING) 
     {
      break;//We should cicle some time begining from beginning, because we must wait for user accept from incoming file.
     }

     lock(this)
     {
      // The state is checked again under the lock, so a pulse sent after the code went out skips
      // the wait instead of being missed.
      if (getState()==0)
      {
       Monitor.Wait(this,1000);
      }
     }
    }//while

    AccMessage(strings.GetString("receiving_begins"));

    long filepos=0;

    while (!cancel)
    {
     int meth=client.str.GetInt();

     if (meth==SEND_FILEPART) //receive+recieve+...+write+write+...
     {
      AccMessage(strings.GetString("receiving_part"));

      // A true flag comes before each chunk, and a false flag ends this part.
      while (client.str.GetBool())
      {
       byte[] b=client.str.GetByteArray(0x80000);
       filepos+=b.Length;

       if (info.Filesize>0)
       {
        // For example, 262144 of 1048576 bytes gives 25. A size of 0 skips the update, which
        // avoids dividing by zero.
        AccPercent((int)((filepos*100)/info.Filesize));
       }

       // The file is opened only on the first chunk, so an empty file never creates it; a longer
       // existing file is truncated.
       if (dstStream==null) 
       {
        dstStream=new FileStream(dstFile,FileMode.Create,FileAccess.Write);
       }

       dstStream.Write(b,0,b.Length);
      }
     }
     else if (meth==REQ_WAIT)
     {
      continue;
     }
     else if (meth==FILE_COMPLETE)
     {
      // Fewer bytes than announced is reported as an error; more bytes still counts as complete.
      if (filepos<info.Filesize)
      {
       AccIncomplete(strings.GetString("completed_with_error"));
      }
      else
      {
       AccMessage(strings.GetString("competed"));
      }

      break;
     }
    }

    return;

   }
   catch 
   {
    // Any failure, from the connection or the file, marks the status as an incomplete error, and
    // finally still runs.
    AccIncomplete(strings["incomplete"]);
    return;
   }
   finally 
   {
    // Runs on every exit, so the last status has Finished set before the stream and client are
    // released.
    SetFinished();

    if (dstStream!=null) 
    {
     try
     {
      dstStream.Close();
     }
     catch (Exception) {}

     dstStream=null;
    }

    destroyClient();
   }
  }

  private int getState()
  {
   lock(this)
   {
    if (cancel) return STATE_CANCELLED;
    if (accept) return STATE_RECEIVING;
    return 0;
   }
  }

  private bool createClient()
  {
   // Makes up to three attempts, one second apart, and logs each failure; there is no sleep after
   // the third.
   for (int errTrials=3,tryes=0;tryes<3;tryes++)
   {
    try 
    {
     client=new RpcClient(RpcClient.ServerType.Chat);
     return true;
    }
    catch (Exception e)
    {
     if (tryes!=errTrials-1)
     {
      Thread.Sleep(new TimeSpan(0,0,1)); 
     }
     AppLog.Log("log_err_connect",e);
    }
   }

   return false;
  }

  private void destroyClient()
  {
   if (client!=null)
   {
    try 
    {
     client.Close();
     client=null;
    }
    catch (Exception) {}
   }
  }

  private void AccIncomplete(string text)
  {
   AccMessage(text,true);
  }

  private void AccMessage(string text)
  {
   AccMessage(text,false);
  }

  private void AccMessage(string text, bool isError)
  {
   // Pushes a snapshot only when the text or the error flag changes, so repeating the same message
   // for each chunk sends nothing.
   if (text!=message || error!=isError)
   {
    message=text; error=isError;
    SetStatus();
   }
  }

  private void AccPercent(int value)
  {
   // Clamps to 0..100, so 120 becomes 100, then pushes only on a change.
   if (value<0) value=0;
   if (value>100) value=100;

   if (percent!=value)
   {  
    percent=value;
    SetStatus();
   }
  }

  private void SetFinished()
  {
   finished=true;
   SetStatus();
  }

  private void SetStatus()
  {
   Status s=new Status();
   s.Message=message;
   s.Error=error;
   s.Percent=percent;
   s.Finished=finished;
   
   SetStatus(s);
  }

  //Virtual methods.
  protected virtual void SetStatus(Status status) 
  {
  }

  /// <summary>
  /// Called once with the offered file's details before waiting for accept; the base version does
  /// nothing.
  /// </summary>
  protected virtual void SetFileInfo(FileInfo info)
  {
  }

  //Method for connection Receiver with outside info sources.
  public void SetAccept(string dstFile)
  {
   // The pulse wakes the handshake wait at once instead of after its 1000 ms timeout.
   lock(this)
   {
    accept=true;
    this.dstFile=dstFile;
    Monitor.PulseAll(this);
   }
  }

  //Methods for canceling current process by outside cause.
  public void DoCancel()
  {
   // Once receiving, the worker checks cancel only between method codes, not within a part.
   lock(this)
   {
    cancel=true;
    Monitor.PulseAll(this);
   }
  }
 }//End ChatFileReceiver.
}
