[Main]
<table class="columns"><tr>
<td class="categories">{categories}</td>
<td class="newsgroups">{newsgroupList}</td>
<td class="content">{newsgroupView}</td>
</tr></table>
[/]

[NewsgroupList]
{newsgroups}
[/]

[Browser]
<p><a href="{link}" target="_blank">{link}</a></p>
[/]
