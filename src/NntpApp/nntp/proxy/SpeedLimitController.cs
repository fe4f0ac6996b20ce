using System;

namespace NntpApp.nntp.proxy {
	public class SpeedLimitController {
	}
}
