[Empty]
[/]

[Begin]
<div class="toolbar">
[/]

[Item]
<a class="{toolbar_class}" href="{toolbar_link}">{toolbar_caption}</a>
[/]

[End]
</div>
[/]
