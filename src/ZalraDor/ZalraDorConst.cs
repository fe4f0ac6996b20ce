using System;

namespace ZalraDor
{
	public class ZalraDorConst
	{
	}
}
