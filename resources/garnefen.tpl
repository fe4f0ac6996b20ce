[Begin]
{contentBoxBegin}
{garnefenInfo}
{switchViewTab}
[/]

[GarnefenInfo]
<p>{newsgroup} - {sizeInfo} {rating}</p>
[/]

[Files]
{files}
[/]

[Info]
<pre>{infoText}</pre>
[/]

[Images]
{linkPages}
{thumbnails}
[/]

[Comments]
{viewRating}
{comments}
{commentInfo}
{newComment}
[/]

[Rating]
<table class="rating">
{viewRatingMain}
{viewRatingAudio}
{viewRatingImage}
</table>
[/]

[RatingText]
<tr><td>Rating</td><td>{ratingMain}</td></tr>
[/]

[RatingAudio]
<tr><td>Audio</td><td>{ratingAudio}</td></tr>
[/]

[RatingImage]
<tr><td>Image</td><td>{ratingImage}</td></tr>
[/]

[Configure Nickname]
<p>Set a chat nickname in the <a href="/settings?page=chat">settings</a> to write comments.</p>
[/]

[New Comment]
<p>Rating:
<input type="radio" name="rating" value="+"> +
<input type="radio" name="rating" value="o"> o
<input type="radio" name="rating" value="-"> -</p>
{newCommentRatingAudio}
{newCommentRatingImage}
<p><textarea name="comment" rows="4" cols="60"></textarea></p>
<p><input type="button" value="Send" onclick="doCmd('send_comment')"></p>
[/]

[NewCommentRatingAudio]
<p>Audio quality (1-5): <input type="text" name="audioQuality" size="1"></p>
[/]

[NewCommentRatingImage]
<p>Image quality (1-5): <input type="text" name="imageQuality" size="1"></p>
[/]

[End]
{contentBoxEnd}
[/]
