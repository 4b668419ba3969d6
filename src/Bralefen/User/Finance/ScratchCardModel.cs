/*
 * Defines the JSON-mapped data types of a scratch card promotion and a model that sends scratch
 * card requests to the finance service and turns its replies into events. Start keeps the user
 * client and key and registers OnCommand with a finance service client, and Stop undoes both. The
 * query, claim and agree methods build Command objects, some with a JSON payload, and pass them to
 * SendCommand. OnCommand filters incoming types, and ProcessCommand decodes each reply, drops
 * replies that decode to default values, and raises the matching event.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.User.Detail;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Solrotix;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Xml.Xsl;

namespace Bralefen.User.Finance
{
    #region Definition
    
    /// <summary>
    /// Serialized under the root "info" with the short keys ft, hm and tc. firstVisit defaults to
    /// "NO". ProcessCommand treats the value "UpdateInfo" as a count-only update.
    /// </summary>
    public class ScratchCardInfo : Jsonlizable
    {
        public ScratchCardInfo()
        {
            firstVisit      = "NO";
            totalCards      = 0;
            hintMessage     = string.Empty;
        }

        public string firstVisit
        {
            get;
            set;
        }

        public string hintMessage
        {
            get;
            set;
        }

        public uint totalCards
        {
            get;
            set;
        }

        /// <summary>
        /// The short key strings, not the property names, are what this method pairs with each
        /// value, so renaming a property leaves those keys unchanged.
        /// </summary>
        public void GetObjectData(JsonlizationInfo info)
        {
            info.rootName = "info";
            info.AddValue(() => firstVisit, "ft");
            info.AddValue(() => hintMessage, "hm");
            info.AddValue(() => totalCards, "tc");
        }
    }

    /// <summary>
    /// Adds isRare to the inherited PrizeInfo members. ProcessCommand also copies code and amount,
    /// which come from that base type.
    /// </summary>
    public class ScratchCardPrize : PrizeInfo
    {
        public ScratchCardPrize()
        {
            isRare = false;
        }

        public bool isRare
        {
            get;
            set;
        }

        /// <summary>
        /// The base call runs first so the inherited values are written before them. Setting
        /// rootName afterwards replaces any root the base set.
        /// </summary>
        public override void GetObjectData(JsonlizationInfo info)
        {
            base.GetObjectData(info);
            info.rootName = "prize";
            info.AddValue(() => isRare);
        }
    }

    /// <summary>
    /// Either decoded whole from a COMMON_PROMOTION_REPLY, or assembled field by field in
    /// ProcessCommand. The constructor creates non-null info and prize, so ProcessCommand can
    /// assign their members directly.
    /// </summary>
    public class ScratchCardNextCard : Jsonlizable
    {
        public ScratchCardNextCard()
        {
            info    = new ScratchCardInfo( );
            prize   = new ScratchCardPrize( );
            email   = string.Empty;
        }

        public string email
        {
            get;
            set;
        }

        public ScratchCardInfo info
        {
            get;
            set;
        }

        public ScratchCardPrize prize
        {
            get;
            set;
        }

        public void GetObjectData(JsonlizationInfo info)
        {
            info.rootName = "promotion";
            info.AddValue(() => email);
            info.AddValue(() => this.info);
            info.AddValue(() => this.prize);
        }

        /// <summary>
        /// Writes the same three members into a SerializationInfo, with no root name set.
        /// </summary>
        public void GetObjectData( SerializationInfo info )
        {
            info.AddValue( ( ) => email );
            info.AddValue( ( ) => this.info );
            info.AddValue( ( ) => this.prize );
        }
    }

    /// <summary>
    /// Reply to a next-prize claim: a result code (default 0) plus the card info. It is decoded
    /// whole in ProcessCommand.
    /// </summary>
    public class ScratchCardClaimNextPermission : Jsonlizable
    {
        public ScratchCardClaimNextPermission()
        {
            result = 0;
            info = new ScratchCardInfo();
        }

        public int result
        {
            get;
            set;
        }

        public ScratchCardInfo info
        {
            get;
            set;
        }
        

        public void GetObjectData(JsonlizationInfo info)
        {
            info.rootName = "permit";
            info.AddValue(() => result);
            info.AddValue(() => this.info);
        }
    }

    /// <summary>
    /// Inherits the prize members and isRare and adds a total. Its root "info" replaces the base's
    /// "prize" because base.GetObjectData runs first.
    /// </summary>
    public class ScratchCardCategory : ScratchCardPrize, Jsonlizable
    {
        
        public ScratchCardCategory()
        {
            total       = 0;
        }

        public int total
        {
            get;
            set;
        }

        public override void GetObjectData(JsonlizationInfo info)
        {
            base.GetObjectData(info);
            info.rootName = "info";
            info.AddValue(() => total);
        }
    }

    /// <summary>
    /// Reply to a claim-all request, with keys rt, rs and pl. prizeList starts empty rather than
    /// null.
    /// </summary>
    public class ScratchCardClaimAllPermission : Jsonlizable
    {

        public ScratchCardClaimAllPermission()
        {
            result      = 0;
            rest        = new ScratchCardInfo();
            prizeList   = new List<ScratchCardCategory>();
        }

        public int  result
        {
            get;
            set;
        }

        public ScratchCardInfo rest
        {
            get;
            set;
        }

        public List<ScratchCardCategory> prizeList
        {
            get;
            set;
        }

        public void GetObjectData(JsonlizationInfo info)
        {
            info.rootName = "permit";
            info.AddValue(() => result, "rt");
            info.AddValue(() => rest, "rs");
            info.AddValue(() => prizeList, "pl");
        }
    }

    /// <summary>
    /// Payload that both ClaimNextPrize and AgreeWebPrize serialize. It is virtual so a subclass
    /// can add members after calling it.
    /// </summary>
    public class ScratchCardWebPrizeAgreement : Jsonlizable
    {
        
        public ScratchCardWebPrizeAgreement() {
            exchangeIcoin = false;
            email = string.Empty;
        }

        public bool exchangeIcoin
        {
            get;
            set;
        }

        public string email
        {
            get;
            set;
        }

        public virtual void GetObjectData(JsonlizationInfo info)
        {
            info.rootName = "agreement";
            info.AddValue(() => exchangeIcoin, "exi");
            info.AddValue(() => email, "em");
        }
    }
    #endregion
    
    public class ScratchCardModel
    {
        public delegate void NextCardDelegate(ScratchCardNextCard card);
        /// <summary>
        /// Each event starts with an empty delegate, so ProcessCommand can raise it without a null
        /// check even when nobody has subscribed.
        /// </summary>
        public event NextCardDelegate OnReceiveNextScratchCard = delegate
        {

        };

        public event NextCardDelegate OnDemandWebPrize = delegate
        {

        };

        public delegate void ClaimNextPermissionDelegate(ScratchCardClaimNextPermission permit);
        public event ClaimNextPermissionDelegate OnClaimNextPermission = delegate
        {

        };

        public delegate void ClaimAllPermissionDelegate(ScratchCardClaimAllPermission permit);
        public event ClaimAllPermissionDelegate OnClaimAllPermission = delegate
        {

        };

        /// <summary>
        /// Carries only the total card count, raised when a reply's firstVisit is "UpdateInfo".
        /// </summary>
        public delegate void CardAmountDelegate(uint cardAmount);
        public event CardAmountDelegate OnUpdateScratchCardInfo = delegate
        {
        };
        
        IServiceClientForUser m_serviceClient;
        UserClient m_userClient;

        UserClientKey m_userClientKey;

        public ScratchCardModel()
        {
        }

        /// <summary>
        /// The cast requires the concrete UserClient type; any other IUserClient implementation
        /// throws InvalidCastException. Until this runs, m_userClient is null and SendCommand drops
        /// every request.
        /// </summary>
        public void Start(IUserClient userClient, UserClientKey key)
        {
            m_userClient = (UserClient)userClient;
            m_userClientKey = key;
            
            m_serviceClient = m_userClient.CreateServiceClient(
                ServiceType.FINANCE,
                OnCommand
                );


        }

        /// <summary>
        /// Clearing m_userClient first makes SendCommand ignore later requests. Stop uses the
        /// service client that Start creates, so Start must have run first.
        /// </summary>
        public void Stop()
        {
            m_userClient = null;
            m_serviceClient.RemoveCommandHandler(OnCommand);
        }

        /// <summary>
        /// The payload is the JSON form of the key passed to Start. The command type comes from the
        /// common finance enum, not the scratch card one.
        /// </summary>
        public void QueryPromotionInfo()
        {
            MemoryStream stream = new MemoryStream();

            Serializer.JSerialize(stream, m_userClientKey);

            Command cmd = new Command(
                (byte)FinanceUserToServiceCommandType.COMMON_PROMOTION_QUERY, stream.ToArray()
                );

            SendCommand( cmd );
        }

        /// <summary>
        /// Carries only the command type; the service needs no payload for this request.
        /// </summary>
        public void QueryNextCard()
        {
            Command       command       = new Command(
                (byte)UserToFinanceServiceScratchCardCommand.QUERY_NEXT_CARD           // command type
                );

            SendCommand( command );
        }

        /// <summary>
        /// Differs from AgreeWebPrize only in the command byte; both send the same agreement JSON.
        /// </summary>
        public void ClaimNextPrize( ScratchCardWebPrizeAgreement agreement )
        {
            MemoryStream stream = new MemoryStream( );

            Serializer.JSerialize( stream, agreement );
            Command       command       = new Command(
                (byte)UserToFinanceServiceScratchCardCommand.CLAIM_NEXT_PRIZE,   // command type
                stream.ToArray( )
                );

            SendCommand( command );
        }

        /// <summary>
        /// Like QueryNextCard, it sends a bare command with no payload.
        /// </summary>
        public void ClaimAllPrize( )
        {
            Command command = new Command(
                (byte)UserToFinanceServiceScratchCardCommand.CLAIM_ALL_PRIZE          // command type
                );

            SendCommand( command );
        }

        public void AgreeWebPrize( ScratchCardWebPrizeAgreement agreement )
        {
            MemoryStream stream = new MemoryStream( );

            Serializer.JSerialize( stream, agreement );
            Command       command       = new Command(
                (byte)UserToFinanceServiceScratchCardCommand.AGREE_WEB_PRIZE,   // command type
                stream.ToArray()
                );

            SendCommand( command );
        }

        /// <summary>
        /// Requests made before Start or after Stop are dropped silently, with no queueing or
        /// error.
        /// </summary>
        void SendCommand(Command cmd)
        {
            if (m_userClient == null)
            {
                return;
            }

            m_userClient.SendPassCommandToService( ServiceType.FINANCE, cmd );
        }
        

        /// <summary>
        /// The scratch card values are cast into the common enum, so both families share one byte
        /// space. Types not listed here are ignored without any log.
        /// </summary>
        public void OnCommand(Command cmd)
        {
            switch ((FinanceServiceToUserCommandType)( cmd.type ))
            {
                case (FinanceServiceToUserCommandType)FinanceServiceToUserScratchCardCommand.REPLY_NEXT_CARD:
                case (FinanceServiceToUserCommandType)FinanceServiceToUserScratchCardCommand.DEMAND_WEB_PRIZE:
                case (FinanceServiceToUserCommandType)FinanceServiceToUserScratchCardCommand.PERMIT_CLAIM_NEXT:
                case (FinanceServiceToUserCommandType)FinanceServiceToUserScratchCardCommand.PERMIT_CLAIM_ALL:
                case FinanceServiceToUserCommandType.COMMON_PROMOTION_REPLY:
                    ProcessCommand( cmd );
                    break;
                default:
                    break;
            }
        }

        private void ProcessCommand( Command cmd )
        {
            // One stream over the payload is shared by whichever branch below decodes it.
            MemoryStream stream = new MemoryStream( cmd.contentData );

            // A promotion reply is decoded in one step into a ScratchCardNextCard, bypassing the
            // field-by-field path used for REPLY_NEXT_CARD.
            if ( cmd.type == (byte)FinanceServiceToUserCommandType.COMMON_PROMOTION_REPLY )
            {
                ScratchCardNextCard scratchCard = new ScratchCardNextCard();
                Jsonlizable jsonlizable = scratchCard;
                Serializer.JDeserialize(stream, ref jsonlizable);
                // A payload that fills no field leaves the object equal to a fresh default, and
                // such a reply raises no event.
                if (Verifyer.TestEqual(scratchCard, new ScratchCardNextCard())) return;

                OnReceiveNextScratchCard(scratchCard);
                return;
            }

            switch ( (FinanceServiceToUserScratchCardCommand)( cmd.type ) )
            {
                case FinanceServiceToUserScratchCardCommand.REPLY_NEXT_CARD:
                    {
                        // The payload is a wide UTF-8 string holding JSON. Its "info", "prize" and
                        // "email" sections are read one by one, and each failed read ends
                        // processing with no event.
                        string jsonStr = string.Empty;
                        Serializer.Deserialize(stream, ref jsonStr, StringType.WIDE_UTF8);
                        JSONObject src = new JSONObject(jsonStr);
                        
                        ScratchCardInfo info = new ScratchCardInfo();
                        bool ret = Jsonlization.SimpleDejsonlize(src, "info", ref info);
                        if (!ret) return;
                        // A zero card count drops the reply entirely, before the UpdateInfo check.
                        if (info.totalCards == 0) return;
                        // For example, info {ft:"UpdateInfo", tc:3} raises
                        // OnUpdateScratchCardInfo(3). The break then skips the prize and email
                        // reads, so no card event follows.
                        if ("UpdateInfo" == info.firstVisit)
                        {
                            OnUpdateScratchCardInfo(info.totalCards);
                            break;
                        }

                        ScratchCardPrize prize = new ScratchCardPrize();
                        ret = Jsonlization.SimpleDejsonlize(src, "prize", ref prize);
                        if (!ret) return;
                        // email starts as "TEST", but the next line either overwrites it or
                        // returns, so "TEST" never reaches an event.
                        string email = "TEST";
                        ret = Jsonlization.SimpleDejsonlize(src, "email", ref email);
                        if (!ret) return;

                        // A fresh object is filled by copying rather than handing over the decoded
                        // parts. Only the members copied below carry data.
                        ScratchCardNextCard scratchCard = new ScratchCardNextCard();
                        scratchCard.info.firstVisit = info.firstVisit;
                        scratchCard.info.totalCards = info.totalCards;
                        scratchCard.info.hintMessage = info.hintMessage;

                        // Only code, amount and isRare are taken from the decoded prize.
                        scratchCard.prize.code = prize.code;
                        scratchCard.prize.amount = prize.amount;
                        scratchCard.prize.isRare = prize.isRare;
                        scratchCard.email = email;

                        OnReceiveNextScratchCard(scratchCard);
                    
                    }
                    break;
                case FinanceServiceToUserScratchCardCommand.PERMIT_CLAIM_NEXT:
                    {
                        ScratchCardClaimNextPermission permit = new ScratchCardClaimNextPermission();
                        Jsonlizable jsonlizable = permit;
                        Serializer.JDeserialize(stream, ref jsonlizable);
                        // Same default-value check as the promotion reply: a permit that decodes
                        // to all defaults is dropped.
                        if (Verifyer.TestEqual(permit, new ScratchCardClaimNextPermission())) return;

                        OnClaimNextPermission(permit);
                    }
                    break;
                case FinanceServiceToUserScratchCardCommand.PERMIT_CLAIM_ALL:
                    {
                        ScratchCardClaimAllPermission permit = new ScratchCardClaimAllPermission();
                        Jsonlizable jsonlizable = permit;
                        Serializer.JDeserialize(stream, ref jsonlizable);
                        // With a default-valued permit, an empty prizeList and a zero result also
                        // count as no data, so such a reply raises nothing.
                        if (Verifyer.TestEqual(permit, new ScratchCardClaimAllPermission())) return;
                        
                        OnClaimAllPermission(permit);
                    }
                    break;
                // Decoded exactly like REPLY_NEXT_CARD, including the zero-count and UpdateInfo
                // rules. Only the final event differs, so a change to one branch likely needs the
                // same change in the other.
                case FinanceServiceToUserScratchCardCommand.DEMAND_WEB_PRIZE:
                    {
                        string jsonStr = string.Empty;
                        Serializer.Deserialize(stream, ref jsonStr, StringType.WIDE_UTF8);
                        JSONObject src = new JSONObject(jsonStr);

                        ScratchCardInfo info = new ScratchCardInfo();
                        bool ret = Jsonlization.SimpleDejsonlize(src, "info", ref info);
                        if (!ret) return;
                        if (info.totalCards == 0) return;
                        if ("UpdateInfo" == info.firstVisit)
                        {
                            OnUpdateScratchCardInfo(info.totalCards);
                            break;
                        }
                        
                        ScratchCardPrize prize = new ScratchCardPrize();
                        ret = Jsonlization.SimpleDejsonlize(src, "prize", ref prize);
                        if ( !ret ) return;
                        string email = "TEST";
                        ret = Jsonlization.SimpleDejsonlize(src, "email", ref email);
                        if (!ret) return;

                        ScratchCardNextCard scratchCard = new ScratchCardNextCard();
                        scratchCard.info.firstVisit = info.firstVisit;
                        scratchCard.info.totalCards = info.totalCards;
                        scratchCard.info.hintMessage = info.hintMessage;

                        scratchCard.prize.code = prize.code;
                        scratchCard.prize.amount = prize.amount;
                        scratchCard.prize.isRare = prize.isRare;
                        scratchCard.email = email;
                        
                        OnDemandWebPrize(scratchCard);
                    }
                    break;
                default:
                    // Reached for a type that passed OnCommand's filter but has no branch here;
                    // the warning logs its numeric value.
                    Tracer.WriteWarn("Unknow ScratchCardCommand:" + cmd.type);
                    break;
            }
        }
    }
}
