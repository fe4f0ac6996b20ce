[Begin]
<ul class="tabs">
[/]

[Item]
<li class="{TabClass}"><a href="{TabLink}">{TabCaption}</a></li>
[/]

[ItemSelected]
<li class="{TabClass} selected"><a href="{TabLink}"><b>{TabCaption}</b></a></li>
[/]

[ItemNoIcon]
<li><a href="{TabLink}">{TabCaption}</a></li>
[/]

[ItemNoIconSelected]
<li class="selected"><a href="{TabLink}"><b>{TabCaption}</b></a></li>
[/]

[End]
</ul>
[/]
