[Begin]
<div class="paging box">
[/]

[BeginNoBox]
<div class="paging">
[/]

[Previous]
<a href="{link}">&lt;</a>
[/]

[NoPrevious]
<span>&lt;</span>
[/]

[Item]
<a href="{link}">{caption}</a>
[/]

[ItemSelected]
<b>{caption}</b>
[/]

[Skipped]
<span>..</span>
[/]

[Next]
<a href="{link}">&gt;</a>
[/]

[NoNext]
<span>&gt;</span>
[/]

[End]
</div>
[/]

[EndNoBox]
</div>
[/]
