[Main]
{contentBoxBegin}
<p class="error">{error}</p>
<pre>{full}</pre>
{contentBoxEnd}
[/]
