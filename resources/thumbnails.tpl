[Begin]
<div class="thumbnails">
[/]

[Item]
<a href="{thumbLinkView}"><img src="{thumbLink}" width="{thumbWidth}" height="{thumbHeight}" alt="{thumbFilename}" title="{thumbFilename} ({thumbOrigWidth} x {thumbOrigHeight})"></a>
[/]

[End]
</div>
[/]
