[Begin]
{viewTab}
[/]

[Garnefens]
{linkPage}
{table}
[/]

[Images]
{dateLinks}
{pageLinks}
{images}
[/]

[ImagesEmpty]
<p>No images.</p>
[/]

[Files]
{linkPages}
{files}
[/]

[End]
[/]
