[Image]
<p><a href="{link}">Download</a></p>
[/]

[NFO]
<pre class="nfo">{nfo}</pre>
[/]

[Verify]
{files}
[/]

[Article]
<table class="article">
<tr><td>From</td><td>{from}</td></tr>
<tr><td>Subject</td><td>{subject}</td></tr>
<tr><td>Date</td><td>{date}</td></tr>
</table>
<pre>{text}</pre>
[/]
