/*
 * Defines the exception type the chat code uses for chat-specific errors.
 */
using System;
using NntpApp.network;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.chat;

namespace NntpApp.chat {
    public class ChatException : Exception {

        public ChatException(string msg) : base(msg) {
        }
    }
}
