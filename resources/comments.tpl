[Begin]
<div class="comments">
[/]

[Comment]
<div class="comment"><span style="color: {commentColor}">{commentUser}</span> {commentDate} {commentRating}
<p>{commentText}</p></div>
[/]

[End]
</div>
[/]
