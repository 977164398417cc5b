/*
 * Plain data holders for the chat view: ChatData wraps a raw JSONObject, ChatMember carries a
 * member's name, grade and ID, and ChatItem with its subclasses describes one chat line tagged by
 * ChatItemType. Values are filled either through constructors or through each class's SetData, and
 * most properties are read-only views of those fields, apart from Data, Type and UserGrade.
 * Subclasses write the protected ChatItem fields directly, so an item's Type is whatever the
 * caller passes; only the four-argument UserChatItem constructor sets it by itself.
 */
using System;
using UnityEngine;

namespace JellyBubble
{
    public class ChatData
    {
        /// <summary>
        /// The raw JSON payload; it is null until a constructor or the Data setter supplies one.
        /// </summary>
        protected JSONObject data = null;

        public ChatData(JSONObject json)
        {
            data = json;

        }
        public ChatData()
        {

        }

        public JSONObject Data
        {
            get { return data; }
            set { data = value; }
        }
    }

    public class ChatMember : ChatData
    {
        private string mName;
        private uint mGrade;
        private string mID;
        public ChatMember()
        {

        }

        /// <summary>
        /// Only stores the JSON; nothing is read out of it, so Name, Grade and ID stay at their
        /// defaults until SetData is called.
        /// </summary>
        public ChatMember(JSONObject json)
        {
            data = json;



        }

        /// <summary>
        /// Takes the JSON held by another ChatData; the member fields still stay unset until
        /// SetData.
        /// </summary>
        public ChatMember(ChatData cd)
        {
            data = cd.Data;

        }
        public string Name
        {
            get
            {
                return mName;
            }
        }
        public uint Grade
        {
            get 
            { 
                return mGrade; 
            }
        }


        public string ID
        {
            get 
            { 
                return mID; 
            }
        }
       
        /// <summary>
        /// The only way to fill the member fields, since Name, Grade and ID have no setters.
        /// </summary>
        public void SetData(string name, uint grade, string id)
        {
            mName = name;
            mGrade = grade;
            mID = id;
        }
    }

    public class ChatItem : ChatData
    {
        /// <summary>
        /// Tag for the kind of chat line; None (0) is what a parameterless constructor leaves in
        /// place.
        /// </summary>
        public enum ChatItemType
        {
            None = 0,
            UserChatItem,
            NoticeChatItem,
            SystemChatItem,
            JoinChatItem,
            ChannelChatItem,
        }
        protected ChatItemType mType;
        /// <summary>
        /// These strings start empty instead of null, so items that never receive a user, such as
        /// system, notice or channel lines, still return "" from UserName, UserID and Msg.
        /// </summary>
        protected string mUserName = string.Empty;
        protected string mUserID = string.Empty;
        protected string mMsg = string.Empty;

         public ChatItem()
         {

         }


        /// <summary>
        /// The type is not checked against the class; any ChatItemType can be paired with any
        /// message.
        /// </summary>
        public ChatItem( ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public ChatItemType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Virtual, but none of the subclasses here override it, so it returns the stored name.
        /// </summary>
        public virtual string UserName
        {
            get { return mUserName; }
        }


        public string UserID
        {
            get { return mUserID; }
        }


        public string Msg
        {
            get { return mMsg; }
        }
    }



    public class UserChatItem : ChatItem
    {
        private int mUserGrade;
       protected uint avatar;

        public UserChatItem()
        {

        }
        /// <summary>
        /// Leaves user ID and name empty; only type and text are set.
        /// </summary>
        public UserChatItem( ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;

        }
        /// <summary>
        /// The one constructor that sets Type to UserChatItem by itself and records the avatar.
        /// </summary>
        public UserChatItem(string id, string name, string msg, uint _avatar)
        {
            mUserID = id;
            mUserName = name;
            mMsg = msg;
            mType = ChatItem.ChatItemType.UserChatItem;
            avatar = _avatar;

        }
        /// <summary>
        /// Updates ID, name and text but keeps the current Type, avatar and grade.
        /// </summary>
        public void SetData(string id, string name, string msg)
        {
            mUserID = id;
            mUserName = name;
            mMsg = msg;
        }
        /// <summary>
        /// No constructor sets the grade, so it stays 0 unless assigned through this property.
        /// </summary>
        public int UserGrade
        {
            get { return mUserGrade; }
            set { mUserGrade = value; }
        }
        public uint Avatar
        {
            get
            {
                return avatar;
            }
        }
    }

    public class SystemChatItem : ChatItem
    {
        public SystemChatItem()
        {

        }
        public SystemChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public void SetData(string msg)
        {
            mMsg = msg;
        }
    }

    public class NoticeChatItem : ChatItem
    {
        public NoticeChatItem()
        {

        }

        public NoticeChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public void SetData(string msg)
        {
            mMsg = msg;
        }
    }

    public class JoinChatItem : ChatItem
    {
        ChatMember mChatMember;
        string mRoom;

        public JoinChatItem()
        {

        }

        public JoinChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;
        }

        public ChatMember ChatMember
        {
            get { return mChatMember; }
        }

        public string Room
        {
            get { return mRoom; }
        }

        /// <summary>
        /// Stores the given ID in the base UserID field, while cm keeps its own ID; mUserName is
        /// not set here, so UserName stays empty.
        /// </summary>
        public void SetData(string id, ChatMember cm, string msg, string room)
        {
            mUserID = id;
            mChatMember = cm;
            mMsg = msg;
            mRoom = room;
        }
    }

    public class ChannelChatItem : ChatItem
    {
        int mChannel;

        public ChannelChatItem()
        {

        }

        public ChannelChatItem(ChatItemType type, string msg)
        {
            mType = type;
            mMsg = msg;

        }

        public int Channel
        {
            get { return mChannel; }
        }

        /// <summary>
        /// The only way to set the channel number; the constructors leave it at 0.
        /// </summary>
        public void SetData(string msg, int channel)
        {
            mMsg = msg;
            mChannel = channel;
        }
    }
}
