/*
 * Shows a thread's comments as chat messages and lets the user rate the thread and post a new
 * comment on it. Init filters the given comments by language, computes the average ratings and
 * fills the message list, showing a rating icon only on each author's most recent rating. Every
 * input change goes through isCommentAllowed and then validateForm, which enables the OK and
 * Cancel buttons only while something has been entered. sendComment builds a Comment, checks it
 * against the stored list, and posts it on a background thread. CombltThread then appends it on
 * the UI thread, so the stored list also guards later duplicate and limit checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp;
using NntpApp.chat;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.util;

namespace ZalraDor.garnefen {

public class ThreadCommentControl : System.Windows.Forms.UserControl {

  /// <summary>
  /// Looks up the localized texts and captions used by this control, keyed by name.
  /// </summary>
  private static XResource RESOURCE = new XResource("resources.ThreadCommentControl");
  private Garnefen garnefen = null!;
  /// <summary>
  /// Comments shown for the current thread; after a successful post the new comment is appended
  /// here, so duplicate and per-user limit checks also see it.
  /// </summary>
  private List<Comment> comments = null!;
  /// <summary>
  /// Set from CommentStatistics in Init; sendComment sends image stars only when this is true,
  /// otherwise 0, and Load hides the image rating controls when it is false.
  /// </summary>
  private bool showRatingImage = true;
  private bool showRatingAudio = true;
  /// <summary>
  /// Guard for isCommentAllowed, so that the nested calls caused by clearing the inputs do not
  /// report the disabled feature again.
  /// </summary>
  private bool comments_disabled_printed = false;
  /// <summary>
  /// Passed by ref to ChatUtilWindows.SetReplyToUser, which keeps it between user clicks.
  /// </summary>
  private string? replyUser = null;

  private NntpApp.chat.MessageControl messageComment = null!;
  private System.Windows.Forms.GroupBox rateGroup = null!;
  private System.Windows.Forms.Label labelMyComment = null!;
  private NntpApp.controls.RatingControl avgRating = null!;
  private System.Windows.Forms.Label labelNumDownloaded = null!;
  private System.Windows.Forms.Label labelMyRatingAudio = null!;
  private NntpApp.controls.RatingControl avgRatingComments = null!;
  private System.Windows.Forms.Label labelRatingImage = null!;
  private NntpApp.controls.RatingControl avgRatingImage = null!;
  private System.Windows.Forms.Label labelMyRating = null!;
  private NntpApp.controls.RatingControl avgRatingAudio = null!;
  private System.Windows.Forms.GroupBox groupComments = null!;
  private System.Windows.Forms.Label labelComment = null!;
  private System.Windows.Forms.RadioButton ldMyRating = null!;
  private System.Windows.Forms.RadioButton ldMyRatingNeutral = null!;
  private System.Windows.Forms.RadioButton ldMyRatingBad = null!;
  private System.Windows.Forms.Label labelRate = null!;
  private System.Windows.Forms.Label labelRatingAudio = null!;
  private NntpApp.controls.RatingControl ratingPictures = null!;
  private NntpApp.controls.RatingControl ratingAudio = null!;
  private System.Windows.Forms.Panel panelMessageComment = null!;
  private System.Windows.Forms.TextBox commentText = null!;
  private System.Windows.Forms.LinkLabel ldSmileys = null!;
  private NntpApp.controls.PlaceholderButton commentOK = null!;
  private NntpApp.controls.PlaceholderButton commentCancel = null!;
  private System.ComponentModel.Container components;

  public ThreadCommentControl() {
    showRatingImage =  true;
    showRatingAudio =  true;
    comments_disabled_printed =  false;
    replyUser =  null;
    components = null!;

    //
    // Required for Windows Form Designer support
    //
    InitializeComponent();
    // Any failure while setting images, texts or message settings is only logged, so the control
    // is still created.
    try {
      ldMyRating.Image = Images.RatingGood;
      var ldMyRatingTooltip = new ToolTip();
      ldMyRatingTooltip.SetToolTip(ldMyRating, RESOURCE["TOOLTIP_GOOD"]);
      ldMyRatingNeutral.Image = Images.RatingNeutral;
      var ldMyRatingNeutralTooltip = new ToolTip();
      ldMyRatingNeutralTooltip.SetToolTip(ldMyRatingNeutral, RESOURCE["TOOLTIP_GOOD_NEUTRAL"]);
      ldMyRatingBad.Image = Images.RatingBad;
      var ldMyRatingBadToolTip = new ToolTip();
      ldMyRatingBadToolTip.SetToolTip(ldMyRatingBad, RESOURCE["TOOLTIP_BAD"]);
      messageComment.SetCommentAdminFunctionsEnabled(true);
      messageComment.HighlightMessagesForMe = true;
      messageComment.HighlightMyMessages = true;
      messageComment.UserClicked += new MessageControl.UserClickedDlg(messageComment_UserClicked);
      // Caps the number of messages the list keeps.
      messageComment.MaxMessages = 2000;
      AppSpecific.Instance.ConfigureCommentMessageControl(messageComment) ;

      ldSmileys.Text = RESOURCE["SMILEYS"];
      commentOK.Text = RESOURCE["CHANGE_RATING"];
      commentCancel.Text = RESOURCE["RATE_THIS_THREAD"];
      groupComments.Text = RESOURCE["COMMENTS"];
      labelComment.Text = RESOURCE["COMMENT"];
      labelRate.Text = RESOURCE["RATE"];
      labelRatingAudio.Text = RESOURCE["RATING_AUDIO"];
      labelMyComment.Text = RESOURCE["MY_COMMENT"];
      labelMyRatingAudio.Text = RESOURCE["DOWNLOADED"];
      labelRatingImage.Text = RESOURCE["RATING_IMAGE"];
      labelMyRating.Text = RESOURCE["MY_RATING"];
      rateGroup.Text = RESOURCE["RATE_GROUP"];
      // Enables all inputs; whether the server allows commenting is checked later, when an input
      // changes.
      enableApp();
      WinUtil.InitColors(this);
    } catch (Exception e) {
      AppLog.Log("ThreadCommentControl.new: ", e);
    }
  }

  public void SetFocusOnComments() {
    messageComment.SetFocusOnLayoutControl();
  }

  private void enableApp() {
    enableApp(true);
  }

  /// <summary>
  /// Turns every input and both buttons on or off together; disableApp and CombltThread use it to
  /// block input while a post is running.
  /// </summary>
  private void enableApp(bool enable) {
    commentText.Enabled = enable;
    commentOK.Enabled = enable;
    commentCancel.Enabled = enable;

    // rate
    ldMyRating.Enabled = enable;
    ldMyRatingNeutral.Enabled = enable;
    ldMyRatingBad.Enabled = enable;
    ldSmileys.Enabled = enable;
    ratingPictures.Enabled = enable;
    ratingAudio.Enabled = enable;
  }

  /// <summary>
  /// Resets the text, the three rating buttons and both star ratings after a successful post.
  /// </summary>
  private void clearMyRating() {
    commentText.Text = "";
    ldMyRating.Checked = false;
    ldMyRatingNeutral.Checked = false;
    ldMyRatingBad.Checked = false;
    ratingPictures.SelectedStar = 0;
    ratingAudio.SelectedStar = 0;
  }

  public void Clear() {
    messageComment.Clear();
  }

  /** param thread The thread that you wish to comment on
   *  param comments All known comments for the given thread
   */
  public void Init(Garnefen thread, List<Comment> comments) {
    try {
      // Only include comments for users language:
      if (!AppConfig.Instance.GetShowCommentsInOtherLanguages()) {
        comments = removeCommentsWithOtherLanguage(comments);
      }
      this.garnefen = thread;
      this.comments = comments;
      // A value of 0 means no comment is highlighted.
      long highlightCommentId = thread == null ? 0 : thread.HighlightCommentID;
      // Rating stats for comments
      var stats = new CommentStatistics(thread, comments);
      showRatingAudio = stats.ShowRatingAudio;
      showRatingImage = stats.ShowRatingImage;

      // only show the last pr. user - if the user have changed his rate
      var val = new Map<string, Comment>();
      // Later comments overwrite earlier ones, so each author maps to their last comment with a
      // rating of 0 or above; comments with -1 carry no rating.
      foreach(Comment co in comments){
        if(co.Rating >= 0){
          val[co.Author] = co;
        }
      }
      string? highusr = null;
      // The icon is shown only on the author's latest rated comment; for example, if A posts
      // ratings 100, then 50, then -1, only the second comment gets an icon, because the map holds
      // it and the other two differ from it.
      foreach(Comment co in comments){
        bool rateing = true;
        Comment? v = val[co.Author];
        if(v != null && v != co){
          rateing = false;
        }
        ChatMessage chat1 = commentToChat(co, rateing);
        // The user of the matching comment is remembered, and DoHighlight is applied after all
        // messages are added.
        if(highlightCommentId > 0 && co.CommentID == highlightCommentId){
          highusr = chat1.User;
        }
        messageComment.AddMessage(chat1);
      }
      // With no comments the list would be empty, so a welcome message is added when the app asks
      // for one.
      if(comments.Count == 0  &&  AppSpecific.Instance.DoDisplayThreadCommentWelcomeMessage()){
        ChatMessage msg = new ChatMessage();
        msg.Message = RESOURCE["WELCOME_MESSAGE"];
        msg.MessageType = ChatMessage.MessageTypeEnum.Welcome;
        messageComment.AddMessage(msg);
      }
      if (highusr != null) {
        messageComment.DoHighlight(highusr);
      }

      avgRating.SelectedStar = NntpUtil.GetThreadRatingInt(garnefen.AvgRating);

      labelNumDownloaded.Text = " " + garnefen.NumComments + " ";
      avgRatingComments.SelectedStar = stats.Rating;
      avgRatingImage.SelectedStar = stats.RatingImage;
      avgRatingAudio.SelectedStar = stats.RatingAudio;
      messageComment.Focus();
    } catch (Exception e) {
      AppLog.Log("ThreadCommentControl.Init: ", e);
    }
  }

  /// <summary>
  /// Builds a new list and leaves the caller's list unchanged.
  /// </summary>
  private List<Comment> removeCommentsWithOtherLanguage(List<Comment> comments) {
    List<Comment> newComment = new List<Comment>();
    foreach (Comment comment in comments) {
      if (isValidLanguage(comment)) {
        newComment.Add(comment);
      }
    }
    return newComment;
  }

  private bool isValidLanguage(Comment comment) {
    // A comment is kept if it has no text, has no language, or has a language equal to the user's,
    // ignoring case; so "EN" matches "en".
    return StringUtil.IsEmpty(comment.Text) || StringUtil.IsEmpty(comment.Language)
           || String.Compare(comment.Language, Settings.Language, true) == 0;
  }

  /// <summary>
  /// Converts a Comment into a ChatMessage for the list; the rating icon is set only when the flag
  /// is true, otherwise the image stays XImage.NONE.
  /// </summary>
  private ChatMessage commentToChat(Comment comment, bool show_rating_is_true) {
    ChatMessage msg = new ChatMessage();
    msg.Message  = comment.Text.Trim();
    msg.MessageType = ChatMessage.MessageTypeEnum.Message;
    msg.User = comment.Author;
    msg.Image = XImage.NONE;
    msg.CommentID = comment.CommentID;
    msg.ShowDate = true;
    msg.Date = comment.Created;
    if (show_rating_is_true) {
      msg.Image = NntpUtil.GetRatingIcon(comment.Rating);
    }
    // A UserColor of -1 means no color, and colors are also skipped when chat colors are turned
    // off in the config.
    if (comment.UserColor != -1  &&  AppConfig.Instance.GetUseChatColors()) {
      msg.IsColor = true;
      msg.Color = XColor.DecodeChatColor(comment.UserColor);
    }
    msg.LinkToThread = comment.Garnefens;
    msg.SpamLinks = comment.SpamLinks;

    return msg;
  }

  protected override void Dispose(bool disposing) {
    if (disposing) {
      if (components != null) {
        components.Dispose();
      }
    }

    base.Dispose(disposing);
  }

  #region Windows Form Designer generated code

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent() {
    var resources = new System.ComponentModel.ComponentResourceManager(typeof(ThreadCommentControl));
    this.commentText = new System.Windows.Forms.TextBox();
    this.ldMyRating = new System.Windows.Forms.RadioButton();
    this.ldMyRatingBad = new System.Windows.Forms.RadioButton();
    this.commentOK = new NntpApp.controls.PlaceholderButton();
    this.commentCancel = new NntpApp.controls.PlaceholderButton();
    this.ldSmileys = new System.Windows.Forms.LinkLabel();
    this.ldMyRatingNeutral = new System.Windows.Forms.RadioButton();
    this.panelMessageComment = new System.Windows.Forms.Panel();
    this.labelRate = new System.Windows.Forms.Label();
    this.labelRatingAudio = new System.Windows.Forms.Label();
    this.labelRatingImage = new System.Windows.Forms.Label();
    this.labelMyRating = new System.Windows.Forms.Label();
    this.groupComments = new System.Windows.Forms.GroupBox();
    this.labelComment = new System.Windows.Forms.Label();
    this.labelMyRatingAudio = new System.Windows.Forms.Label();
    this.labelMyComment = new System.Windows.Forms.Label();
    this.labelNumDownloaded = new System.Windows.Forms.Label();
    this.avgRating = new NntpApp.controls.RatingControl(true);
    this.rateGroup = new System.Windows.Forms.GroupBox();
    this.avgRatingAudio = new NntpApp.controls.RatingControl(true);
    this.avgRatingImage = new NntpApp.controls.RatingControl(true);
    this.avgRatingComments = new NntpApp.controls.RatingControl(true);
    this.messageComment = new NntpApp.chat.MessageControl();
    this.ratingPictures = new NntpApp.controls.RatingControl(false);
    this.ratingAudio = new NntpApp.controls.RatingControl(false);
    this.panelMessageComment.SuspendLayout();
    this.groupComments.SuspendLayout();
    this.rateGroup.SuspendLayout();
    this.SuspendLayout();
    // 
    // commentText
    // 
    this.commentText.AcceptsReturn = true;
    this.commentText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
    this.commentText.Location = new System.Drawing.Point(80, 40);
    this.commentText.MaxLength = 1000;
    this.commentText.Multiline = true;
    this.commentText.Name = "commentText";
    this.commentText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
    this.commentText.Size = new System.Drawing.Size(500, 32);
    this.commentText.TabIndex = 2;
    this.commentText.TextChanged += new System.EventHandler(this.commentText_Changed);
    this.commentText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.commentText_KeyDown);
    this.commentText.Enter += new System.EventHandler(this.commentText_Enter);
    // 
    // ldMyRating
    // 
    this.ldMyRating.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.ldMyRating.Location = new System.Drawing.Point(68, 15);
    this.ldMyRating.Name = "ldMyRating";
    this.ldMyRating.Size = new System.Drawing.Size(32, 24);
    this.ldMyRating.TabIndex = 3;
    this.ldMyRating.CheckedChanged += new System.EventHandler(this.ldMyRating_CheckedChanged);
    // 
    // ldMyRatingBad
    // 
    this.ldMyRatingBad.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.ldMyRatingBad.Location = new System.Drawing.Point(148, 15);
    this.ldMyRatingBad.Name = "ldMyRatingBad";
    this.ldMyRatingBad.Size = new System.Drawing.Size(32, 24);
    this.ldMyRatingBad.TabIndex = 4;
    this.ldMyRatingBad.CheckedChanged += new System.EventHandler(this.ldMyRatingBad_CheckedChanged);
    // 
    // commentOK
    // 
    this.commentOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
    this.commentOK.Enabled = false;
    this.commentOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.commentOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.commentOK.Location = new System.Drawing.Point(80, 85);
    this.commentOK.Name = "commentOK";
    this.commentOK.Size = new System.Drawing.Size(72, 23);
    this.commentOK.TabIndex = 5;
    this.commentOK.Text = "OK";
    this.commentOK.Click += new System.EventHandler(this.commentOK_OnClick);
    // 
    // commentCancel
    // 
    this.commentCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
    this.commentCancel.Enabled = false;
    this.commentCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.commentCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.commentCancel.Location = new System.Drawing.Point(157, 85);
    this.commentCancel.Name = "commentCancel";
    this.commentCancel.Size = new System.Drawing.Size(72, 23);
    this.commentCancel.TabIndex = 5;
    this.commentCancel.Text = "Cancel";
    this.commentCancel.Click += new System.EventHandler(this.commentCancel_OnClick);
    // 
    // ldSmileys
    // 
    this.ldSmileys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.ldSmileys.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.ldSmileys.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
    this.ldSmileys.LinkColor = System.Drawing.Color.DarkBlue;
    this.ldSmileys.Location = new System.Drawing.Point(588, 40);
    this.ldSmileys.Name = "ldSmileys";
    this.ldSmileys.Size = new System.Drawing.Size(56, 20);
    this.ldSmileys.TabIndex = 9;
    this.ldSmileys.TabStop = true;
    this.ldSmileys.Text = "^ Smileys";
    this.ldSmileys.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ldSmileys_OnClick);
    // 
    // ldMyRatingNeutral
    // 
    this.ldMyRatingNeutral.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.ldMyRatingNeutral.Location = new System.Drawing.Point(108, 15);
    this.ldMyRatingNeutral.Name = "ldMyRatingNeutral";
    this.ldMyRatingNeutral.Size = new System.Drawing.Size(32, 24);
    this.ldMyRatingNeutral.TabIndex = 8;
    this.ldMyRatingNeutral.CheckedChanged += new System.EventHandler(this.ldMyRatingNeutral_CheckedChanged);
    // 
    // panelMessageComment
    // 
    this.panelMessageComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
    this.panelMessageComment.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
    this.panelMessageComment.Controls.Add(this.messageComment);
    this.panelMessageComment.Location = new System.Drawing.Point(0, 134);
    this.panelMessageComment.Name = "panelMessageComment";
    this.panelMessageComment.Size = new System.Drawing.Size(876, 456);
    this.panelMessageComment.TabIndex = 9;
    // 
    // labelRate
    // 
    this.labelRate.Location = new System.Drawing.Point(204, 21);
    this.labelRate.Name = "labelRate";
    this.labelRate.Size = new System.Drawing.Size(52, 18);
    this.labelRate.TabIndex = 16;
    this.labelRate.Text = "Rate what u ?";
    // 
    // ratingPictures
    // 
    this.ratingPictures.Location = new System.Drawing.Point(260, 24);
    this.ratingPictures.Size = new System.Drawing.Size(60, 10);
    this.ratingPictures.Name = "ratingPictures";
    this.ratingPictures.TabIndex = 17;
    this.ratingPictures.Click += new System.EventHandler(this.ratingPictures_Click);
    this.ratingPictures.SelectedStarChanged += new System.EventHandler(this.ratingPictures_Changed);
    // 
    // ratingAudio
    // 
    this.ratingAudio.Location = new System.Drawing.Point(432, 24);
    this.ratingAudio.Size = new System.Drawing.Size(60, 10);
    this.ratingAudio.Name = "ratingAudio";
    this.ratingAudio.TabIndex = 19;
    this.ratingAudio.Click += new System.EventHandler(this.ratingAudio_Click);
    this.ratingAudio.SelectedStarChanged += new System.EventHandler(this.ratingAudio_SelectedStarChanged);
    // 
    // labelRatingAudio
    // 
    this.labelRatingAudio.Location = new System.Drawing.Point(388, 21);
    this.labelRatingAudio.Name = "labelRatingAudio";
    this.labelRatingAudio.Size = new System.Drawing.Size(80, 18);
    this.labelRatingAudio.TabIndex = 18;
    this.labelRatingAudio.Text = "Rate Music:";
    // 
    // labelRatingImage
    // 
    this.labelRatingImage.Location = new System.Drawing.Point(12, 69);
    this.labelRatingImage.Name = "labelRatingImage";
    this.labelRatingImage.Size = new System.Drawing.Size(64, 23);
    this.labelRatingImage.TabIndex = 20;
    this.labelRatingImage.Text = "Image:";
    // 
    // labelMyRating
    // 
    this.labelMyRating.Location = new System.Drawing.Point(12, 93);
    this.labelMyRating.Name = "labelMyRating";
    this.labelMyRating.Size = new System.Drawing.Size(64, 24);
    this.labelMyRating.TabIndex = 21;
    this.labelMyRating.Text = "My rating:";
    // 
    // groupComments
    // 
    this.groupComments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
    this.groupComments.Controls.Add(this.labelRatingAudio);
    this.groupComments.Controls.Add(this.ratingAudio);
    this.groupComments.Controls.Add(this.labelRate);
    this.groupComments.Controls.Add(this.ratingPictures);
    this.groupComments.Controls.Add(this.ldMyRatingNeutral);
    this.groupComments.Controls.Add(this.commentOK);
    this.groupComments.Controls.Add(this.commentCancel);
    this.groupComments.Controls.Add(this.ldMyRatingBad);
    this.groupComments.Controls.Add(this.ldMyRating);
    this.groupComments.Controls.Add(this.commentText);
    this.groupComments.Controls.Add(this.ldSmileys);
    this.groupComments.Controls.Add(this.labelComment);
    this.groupComments.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.groupComments.Location = new System.Drawing.Point(216, 8);
    this.groupComments.Name = "groupComments";
    this.groupComments.Size = new System.Drawing.Size(652, 120);
    this.groupComments.TabIndex = 23;
    this.groupComments.TabStop = false;
    this.groupComments.Text = "0 Comments";
    // 
    // labelComment
    // 
    this.labelComment.Location = new System.Drawing.Point(16, 45);
    this.labelComment.Name = "labelComment";
    this.labelComment.Size = new System.Drawing.Size(50, 24);
    this.labelComment.TabIndex = 20;
    this.labelComment.Text = "Comment:";
    // 
    // labelMyComment
    // 
    this.labelMyComment.Location = new System.Drawing.Point(12, 21);
    this.labelMyComment.Name = "labelMyComment";
    this.labelMyComment.Size = new System.Drawing.Size(64, 23);
    this.labelMyComment.TabIndex = 24;
    this.labelMyComment.Text = "Comments:";
    // 
    // labelNumDownloaded
    // 
    this.labelNumDownloaded.Location = new System.Drawing.Point(136, 21);
    this.labelNumDownloaded.Name = "labelNumDownloaded";
    this.labelNumDownloaded.AutoSize = true;
    this.labelNumDownloaded.TabIndex = 24;
    this.labelNumDownloaded.Text = "(downloaded n times)";
    // 
    // labelMyRatingAudio
    // 
    this.labelMyRatingAudio.Location = new System.Drawing.Point(12, 45);
    this.labelMyRatingAudio.Name = "labelMyRatingAudio";
    this.labelMyRatingAudio.Size = new System.Drawing.Size(64, 23);
    this.labelMyRatingAudio.TabIndex = 24;
    this.labelMyRatingAudio.Text = "Audio:";
    // 
    // rateGroup
    // 
    this.rateGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
    this.rateGroup.Controls.Add(this.labelNumDownloaded);
    this.rateGroup.Controls.Add(this.avgRating);
    this.rateGroup.Controls.Add(this.avgRatingComments);
    this.rateGroup.Controls.Add(this.avgRatingAudio);
    this.rateGroup.Controls.Add(this.avgRatingImage);
    this.rateGroup.Controls.Add(this.labelMyComment);
    this.rateGroup.Controls.Add(this.labelRatingImage);
    this.rateGroup.Controls.Add(this.labelMyRating);
    this.rateGroup.Controls.Add(this.labelMyRatingAudio);
    this.rateGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.rateGroup.Location = new System.Drawing.Point(8, 8);
    this.rateGroup.Name = "rateGroup";
    this.rateGroup.Size = new System.Drawing.Size(200, 120);
    this.rateGroup.TabIndex = 2;
    this.rateGroup.TabStop = false;
    // 
    // avgRating
    // 
    this.avgRating.Location = new System.Drawing.Point(76, 24);
    this.avgRating.Size = new System.Drawing.Size(60, 10);
    this.avgRating.Name = "avgRating";
    this.avgRating.TabIndex = 26;
    // 
    // avgRatingAudio
    // 
    this.avgRatingAudio.Location = new System.Drawing.Point(76, 96);
    this.avgRatingAudio.Size = new System.Drawing.Size(60, 10);
    this.avgRatingAudio.Name = "avgRatingAudio";
    this.avgRatingAudio.TabIndex = 27;
    // 
    // avgRatingImage
    // 
    this.avgRatingImage.Location = new System.Drawing.Point(76, 72);
    this.avgRatingImage.Size = new System.Drawing.Size(60, 10);
    this.avgRatingImage.Name = "avgRatingImage";
    this.avgRatingImage.TabIndex = 26;
    // 
    // avgRatingComments
    // 
    this.avgRatingComments.Location = new System.Drawing.Point(76, 48);
    this.avgRatingComments.Size = new System.Drawing.Size(60, 10);
    this.avgRatingComments.Name = "avgRatingComments";
    this.avgRatingComments.TabIndex = 25;
    // 
    // messageComment
    //
    this.messageComment.AutoScroll = true;
    this.messageComment.AutoScrollMinSize = new System.Drawing.Size(0, 10);
    this.messageComment.BackColor = System.Drawing.SystemColors.Control;
    this.messageComment.Dock = System.Windows.Forms.DockStyle.Fill;
    this.messageComment.EnableScrollDown = false;
    this.messageComment.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    this.messageComment.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
    this.messageComment.Location = new System.Drawing.Point(0, 0);
    this.messageComment.Name = "messageComment";
    this.messageComment.Size = new System.Drawing.Size(872, 486);
    this.messageComment.TabIndex = 1;
    this.messageComment.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Comment_KeyUp);
    this.messageComment.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Comment_KeyPress);
    this.messageComment.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Comment_KeyDown);
    // 
    // ThreadCommentControl
    // 
    this.Controls.Add(this.groupComments);
    this.Controls.Add(this.panelMessageComment);
    this.Controls.Add(this.rateGroup);
    this.Name = "ThreadCommentControl";
    this.Size = new System.Drawing.Size(876, 596);
    this.Load += new System.EventHandler(this.ThreadCommentControl_Load);
    this.Enter += new System.EventHandler(this.ThreadCommentControl_Enter);
    this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ThreadCommentControl_KeyDown);
    this.panelMessageComment.ResumeLayout(false);
    this.groupComments.ResumeLayout(false);
    this.groupComments.PerformLayout();
    this.rateGroup.ResumeLayout(false);
    this.ResumeLayout(false);

  }
  #endregion

  /// <summary>
  /// Input is ignored while commenting is not allowed; otherwise the text is limited to 5 lines
  /// before the buttons are updated.
  /// </summary>
  private void commentText_Changed(object sender, System.EventArgs e){
    if(isCommentAllowed()){
      WinUtil.LimitTextBoxLines(commentText, 5, true);
      validateForm();
    }
  }

  /// <summary>
  /// Returns true when any text, rating button or star above 0 is set, and enables or disables both
  /// buttons to match; sendComment uses the same result to refuse empty posts.
  /// </summary>
  private bool validateForm(){
    bool b =
      StringUtil.IsNotEmpty(commentText.Text) ||
      ldMyRating.Checked ||
      ldMyRatingBad.Checked ||
      ldMyRatingNeutral.Checked ||
      ratingPictures.SelectedStar > 0 ||
      ratingAudio.SelectedStar > 0;
    commentOK.Enabled = b;
    commentCancel.Enabled = b;
    return b;
  }

  /// <summary>
  /// This handler and the four below it keep the buttons in step with the inputs; clearing the
  /// inputs also triggers them, which is how Cancel and clearMyRating turn the buttons off again.
  /// </summary>
  private void ldMyRating_CheckedChanged(object sender, System.EventArgs e) {
    if(isCommentAllowed()){
      validateForm();
    }
  }

  private void ldMyRatingBad_CheckedChanged(object sender, System.EventArgs e) {
    if(isCommentAllowed()){
      validateForm();
    }
  }

  private void ldMyRatingNeutral_CheckedChanged(object sender, System.EventArgs e) {
    if(isCommentAllowed()){
      validateForm();
    }
  }

  private void ratingPictures_Changed(object sender, System.EventArgs e) {
    if(isCommentAllowed()){
      validateForm();
    }
  }

  private void ratingAudio_SelectedStarChanged(object sender, System.EventArgs e) {
    if(isCommentAllowed()){
      validateForm();
    }
  }

  private void commentOK_OnClick(object src, System.EventArgs args) {
    sendComment();
  }

  /// <summary>
  /// Runs from the OK button and from the Enter key, so it checks permission and validity again
  /// itself.
  /// </summary>
  private void sendComment() {
    try {
      if(!isCommentAllowed()  ||  !validateForm()){
        return;
      }
      if(!ChatUtil.IsValidNickname()){
        MessageBox.Show(this.ParentForm, RESOURCE["NICKNAME_NOT_SET"], RESOURCE["CANCEL_COMMENT"]);
        AppCommands.Instance.ShowConfigForm(ConfigTarget.COMMUNITY);
        return;
      }
      string? nickname = ChatUtil.GetNickname();
      if (nickname == null) {
        AppCommands.Instance.ShowConfigForm(ConfigTarget.COMMUNITY);
        return;
      }
      Comment comment = new Comment();
      comment.ThreadID = garnefen.GarnefenID;
      comment.Author = nickname;
      comment.Text = commentText.Text.Trim();
      // Rating encoding: -1 for no choice, 100 for good, 50 for neutral and 0 for bad; Init treats
      // only values of 0 or above as ratings.
      comment.Rating = -1;
      comment.Language = Settings.Language;
      comment.RatingImage = 0;
      comment.RatingAudio = 0;
      if(showRatingImage){
        comment.RatingImage = ratingPictures.SelectedStar;
      }
      if(showRatingAudio){
        comment.RatingAudio= ratingAudio.SelectedStar;
      }
      if (ldMyRating.Checked) {
        comment.Rating = 100;
      } else if (ldMyRatingBad.Checked) {
        comment.Rating = 0;
      } else if (ldMyRatingNeutral.Checked) {
        comment.Rating = 50;
      }
      comment.Created = DateTime.Now;
      comment.UserColor = XColor.EncodeChatColor(AppConfig.Instance.GetChatColor());

      // Shows its own message box and stops the post when the comment repeats an earlier one or
      // the user has reached the limit.
      if (!isValidCommentsGroup(comments, comment) ) {
        return;
      }
      // The network calls run off the UI thread. disableApp and CombltThread each wait on the main
      // thread to block input and to restore it.
      ThreadUtil.StartThread("PostComment", () => {
        disableApp();
        try {
          PostComment(comment);
          CombltThread(true, comment);
        }
        catch (Exception e) {
          CombltThread(false, comment);
          AppEvents.ErrorWithNotification(e, false);
        }
      });
    }
     catch (Exception e) {
      // Reached only for failures before the background thread starts; validateForm restores the
      // button state.
      AppEvents.ErrorWithNotification(e, false);
      validateForm();
    }
  }

  private void disableApp() {
    ThreadUtilWindows.RunInMainThreadWait(() => {
      WinUtil.SetBusy(this, true);
      enableApp(false);
    });
  }

  /// <summary>
  /// On success the comment is stored and shown with its rating icon, and the inputs are cleared;
  /// on failure only input is re-enabled, and the entered text stays so the user can retry.
  /// </summary>
  private void CombltThread(bool success, Comment comment) {
    ThreadUtilWindows.RunInMainThreadWait(() => {
      WinUtil.SetBusy(this, false);
      enableApp();
      if(success){
        // The count is checked before the Add below, so only the first post in a thread clears the
        // panel, which then removes the welcome message.
        if(comments.Count == 0  && AppSpecific.Instance.DoClearThreadCommentPanelAfterSend()){
          //is first comment, clear the welcome message
          messageComment.Clear();
        }
        comments.Add(comment);
        // Scrolling down is enabled here because the designer turns it off.
        messageComment.EnableScrollDown = true;
        messageComment.ScrollDown();
        messageComment.AddMessage(commentToChat(comment, true));
        clearMyRating();
      }
    });
  }

  /// <summary>
  /// The comment is sent to two RPC endpoints, the Edit endpoint with false and the Chat endpoint
  /// with true. Exceptions are logged here and rethrown to the caller.
  /// </summary>
  private void PostComment(Comment comment) {
    try {
      // The Chat call runs only if the Edit call succeeded; a failure of the first call skips the
      // second.
      using (RpcClient cli = RpcClient.Edit()) {
        cli.CreateComment(comment, false);
      } 
      using(RpcClient cli = RpcClient.Chat()){
        cli.CreateComment(comment, true);
      }
    } catch (Exception e) {
      AppLog.Log(e);
      throw;
    }
  }

  /// <summary>
  /// Both checks work on the stored list, which only holds comments kept by the language filter and
  /// those added by this control.
  /// </summary>
  private bool isValidCommentsGroup(List<Comment> comments, Comment comment) {
    if(validateIsSameText(comments,comment)){
      MessageBox.Show(this.ParentForm, RESOURCE.GetString("SAME_TEXT"), RESOURCE.GetString("TEXT_TON_VALID"));
      return false;
    }
    //check if the user has commented too much in this thread
    int maxComments = 5;
    // For example, a user with 5 comments already in the list is refused; a user with 4 can post
    // once more.
    if(getCommentsOnThreadByUser(comments, comment) >= maxComments){
      MessageBox.Show(this.ParentForm, RESOURCE.GetString("USER_HAS_COMMENTED_TOO_MUCH").Replace("%s", maxComments.ToString()), RESOURCE.GetString("MAX_REACHED"));
      return false;
    }
    return true;
  }

  //validate the comment is not identical to an earlier one entered by this user
  private bool validateIsSameText(List<Comment> comments, Comment comment){
    foreach(Comment com in comments){
      // Text is compared after trimming and lowering case, and the rating must also match; so
      // "Nice " and "nice" with the same rating count as the same.
      if(com.Author == comment.Author && com.Text.Trim().ToLower() == comment.Text.Trim().ToLower() && com.Rating == comment.Rating){
        return true;
      }
    }
    return false;
  }

  //still allow multiple comments from one user, therefore return a count
  private int getCommentsOnThreadByUser(List<Comment> comments, Comment comment){
    int i = 0;
    foreach(Comment com in comments){
      if(com.Author == comment.Author){
        i++;
      }
    }
    return i;
  }

  private void ThreadCommentControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
    // Enter anywhere in this control posts the comment, including Enter forwarded from the message
    // list by Comment_KeyDown.
    if(e.KeyCode == Keys.Enter){
      e.Handled = true;
      sendComment();
    }
  }

  private void commentText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
    // Home and End stay in the text box; every other key is also passed to the message list.
    if(e.KeyCode == Keys.Home || e.KeyCode == Keys.End){
      return;
    }
    messageComment.ChatContentControl_KeyDown(sender, e);
  }

  private void messageComment_UserClicked(string user) {
    NntpApp.nntp.chat.ChatUtilWindows.SetReplyToUser(commentText, user, ref replyUser) ;
  }

  /// <summary>
  /// These three handlers raise this control's own key events for keys pressed in the message list,
  /// so ThreadCommentControl_KeyDown also sees them.
  /// </summary>
  private void Comment_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
    base.OnKeyDown(e);
  }

  private void Comment_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
    base.OnKeyPress(e);
  }

  private void Comment_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
    base.OnKeyUp(e);
  }

  private void ldSmileys_OnClick(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
    if(!isCommentAllowed()){
      return;
    }
    commentText.Focus();
    var form = new SmileySelectForm();
    form.SmileySelected += new SmileySelectForm.SmileySelectedDlg(smileyForm_smileySelected);
    form.Show(this);
  }

  private void smileyForm_smileySelected(String smiley) {
    // The smiley is merged into the current text, and the caret moves to the end so typing
    // continues after it.
    commentText.Text = ChatUtil.AddSmiley(commentText.Text, smiley);
    commentText.Select(commentText.Text.Length, 0);
    commentText.Focus();
  }

  private void ThreadCommentControl_Load(object sender, System.EventArgs e) {
    // Skipped in the designer, which has no app state to lay out.
    if(DesignMode)return;
    
    using(Graphics g = CreateGraphics()){
      WinUtil.FixOKCancel(this, commentOK, null);
      WinUtil.FixOKCancel(this, commentCancel, null);
      WinUtil.FixButtons(g, commentOK, commentCancel);
      var segments = new List<Object>();
      // The list alternates controls and numbers and is passed to FixLayout; only the rating
      // controls still shown are added.
      segments.AddRange(new Object[]{labelComment, 4, ldMyRating, 4, ldMyRatingNeutral, 4, ldMyRatingBad, 4});
      // The flags come from Init; Load fires once, when the control is first shown, so a later
      // Init does not change this layout.
      if(showRatingImage){
        segments.AddRange(new Object[]{10, labelRate, 4, ratingPictures});
      } else {
        labelRatingImage.Visible = false;
        ratingPictures.Visible = false;
        // With the image row hidden, the rows below it move up into its place.
        labelMyRating.Top = labelRatingImage.Top;
        avgRatingAudio.Top = avgRatingImage.Top;
        labelRate.Visible = false;
        avgRatingImage.Visible = false;
      }
      if(showRatingAudio){
        segments.AddRange(new Object[]{10, labelRatingAudio, 4, ratingAudio});
      } else {
        labelMyRating.Visible = false;
        ratingAudio.Visible = false;
        labelRatingAudio.Visible = false;
        avgRatingAudio.Visible = false;
      }
      WinUtil.FixLayout(g, segments.ToArray());
    }
    validateForm();
  }

  /// <summary>
  /// Clearing the inputs fires their change handlers, which call validateForm and so disable both
  /// buttons again.
  /// </summary>
  private void commentCancel_OnClick(object sender, System.EventArgs e) {
    ldMyRating.Checked = false;
    ldMyRatingBad.Checked = false;
    ldMyRatingNeutral.Checked = false;
    ratingAudio.SelectedStar = 0;
    ratingPictures.SelectedStar = 0;
    commentText.Clear();
  }

  private void ThreadCommentControl_Enter(object sender, System.EventArgs e) {
    SetFocusOnComments();
  }

  private void commentText_Enter(object sender, System.EventArgs e) {
    // Called for its side effect: when commenting is off, entering the text box clears the inputs
    // and reports it.
    isCommentAllowed();
  }

  private void ratingPictures_Click(object sender, EventArgs e) {
    // Only a click that leaves a star selected is checked; the nested clear then resets the stars
    // to 0.
    if(ratingPictures.SelectedStar > 0){
      isCommentAllowed();
    }
  }

  private void ratingAudio_Click(object sender, EventArgs e) {
    if(ratingAudio.SelectedStar > 0){
      isCommentAllowed();
    }
  }

  /// <summary>
  /// Returns true when the server allows comments. Otherwise it clears the input fields and reports
  /// the disabled feature once. Clearing the fields fires their change handlers, which call back
  /// into this method. The flag makes those nested calls return false at once instead of repeating
  /// the report. The finally block resets the flag after the current message, so the next separate
  /// user action reports again.
  /// </summary>
  private bool isCommentAllowed(){
    // Checked first, so when commenting is allowed the guard flag is never used.
    if(ServerPermission.CreateCommentAllowed){
      return true;
    }
    if(comments_disabled_printed){
      return false;
    }
    comments_disabled_printed = true;
    try {
      messageComment.Focus() ;
      commentText.Text = "";
      ldMyRatingBad.Checked = false;
      ldMyRating.Checked = false;
      ldMyRatingNeutral.Checked = false;
      ratingPictures.SelectedStar = 0;
      ratingAudio.SelectedStar = 0;
      AppSpecific.Instance.OnDisabledFeatureRequested(DisabledFeature.CommentWritingDisabled);
      return false;
    } finally {
      // The reset runs once the current message is handled, so only the nested calls of this one
      // user action are suppressed: Mono focuses a clicked text box twice (its own handling, then
      // the control's), and the second Enter comes after the dialog is closed.
      BeginInvoke(new MethodInvoker(delegate { comments_disabled_printed = false; }));
    }
  }
  }
}
