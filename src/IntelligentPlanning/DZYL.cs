/*
 * Connects the shared PTBase betting workflow to one web platform: each endpoint is built from
 * GetLine, and every request is a POST through HttpHelper whose JSON reply is parsed into the Dzyl
 * response classes at the bottom of the file. WebLoginMain must succeed first, because it puts the
 * returned token into HttpHelper's static BetsTokenKey and BetsTokenValue. BetsMain walks every
 * enabled play of every plan. For each play it calls GetNumberList1 and GetRXWZString to build the
 * number string and GetPlayMethodID, adjusted by ReplaceMethodId, for the rule id, then sends a
 * single bet request. GetPrize reuses GetPlayMethodID: the id's first character picks the section
 * of the rules reply, and results are cached in PrizeStorage. The balance and currency settings
 * shared through AppStatus decide both the wallet read and the bet amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

using System.Web;
using Newtonsoft.Json.Linq;
using static IntelligentPlanning.ConfigurationStatus;

namespace IntelligentPlanning
{
    /// <summary>
    /// Overrides only the PTBase members whose URLs, payloads or parsing differ for this platform;
    /// everything else comes from the base class.
    /// </summary>
    public class DZYL : PTBase
    {
        public override string GetLoginLine()
        {
            // WebLoginMain posts to this address and also sends it as the referer.
            return GetLine() + "/public/login";
        }

        public override string GetIndexLine()
        {
            return GetLine() + "/homepage";
        }

        /// <summary>
        /// Every lottery type gets the same address, because pType is not used.
        /// </summary>
        public override string GetIndexCode(LotteryType pType)
        {
            return GetLine() + "/game/open_logs";
        }

        public override string GetAccountsMemLine(LotteryType pType)
        {
            return GetLine() + "/user/money";
        }

        public override string GetBetsLine(LotteryType pType)
        {
            return GetLine() + "/bet/add";
        }

        /// <summary>
        /// Both arguments are ignored, so this is always the site root.
        /// </summary>
        public override string GetLotteryLine(LotteryType pType, bool pAll = false)
        {
            return GetLine() + "/";
        }

        public override bool CheckReturn(string pResponseText, bool pIsChange)
        {
            // A bet counts as successful only when the reply text contains the fixed success
            // phrase; pIsChange has no effect.
            return pResponseText.Contains("投注成功");
        }

        public override string GetReturn(string pResponseText)
        {
            return pResponseText;
        }

        public override bool CheckBreakConnect(string pHint)
        {
            // Any hint that contains the login word counts as a broken connection, and that
            // includes the "登录失败" hints set by WebLoginMain.
            return pHint.Contains("登录");
        }

        public override string GetResponseHint(string pResponseText)
        {
            // A successful reply is reduced to the short success phrase; any other reply is passed
            // back whole so the caller sees the server's text.
            if (this.CheckReturn(pResponseText, false))
            {
                return "投注成功";
            }
            return pResponseText;
        }

        /// <summary>
        /// Works out the payout for one play from the account's mode value and the server's odds
        /// and discount, caches the formatted text, and falls back to base.GetPrize when any step
        /// fails or no rule matches.
        /// </summary>
        public override string GetPrize(LotteryType pType, string playName)
        {
            try
            {
                // The cache key joins platform id, lottery type and play name, so the same play on
                // another lottery or account is priced separately.
                string key = string.Format("{0}_{1}_{2}", AppInfo.Account.PTID, pType, playName);
                string str = string.Empty;
                // A cache hit returns without either network call; entries are never refreshed for
                // the life of PrizeStorage.
                if (PrizeStorage.TryGetValue(key, out str))
                {
                    return str;
                }

                string url_info = GetLine() + "/user/info";
                string responseText = "";
                // The account's mode value is stored in the Prize field and used below as the base
                // multiplier. If code is not 200, Prize keeps whatever value it had before.
                HttpHelper.GetResponse(ref responseText, url_info, "POST", string.Empty, GetIndexLine(), 10000, "UTF-8");
                var respJson = Newtonsoft.Json.JsonConvert.DeserializeObject<DzylUserResponse>(responseText);
                if (respJson.code == 200)
                {
                    Prize = respJson.data.mode.ToString();
                }

                // The first character of the play id names a section of the rules reply. For
                // example, "1015" reads section "1", and after ReplaceMethodId turns it into
                // "2015" it reads section "2".
                string gameId = GetPlayMethodID(pType, playName);
                if (!string.IsNullOrEmpty(gameId))
                {
                    char type = gameId[0];
                    string url_rules = GetLine() + "/game/rules";
                    // responseText is overwritten by ref with the rules reply; the user/info text
                    // is no longer needed at this point.
                    HttpHelper.GetResponse(ref responseText, url_rules, "POST", string.Empty, GetLine(), 10000, "UTF-8");
                    DzylPrizeResponse dzylPrizeResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<DzylPrizeResponse>(responseText);
                    // The dictionary indexer throws when the section is missing, which lands in
                    // the empty catch and returns the base prize.
                    DzylPrize rule = dzylPrizeResponse.data[type.ToString()];

                    foreach (DzylPrizeGroups groups in rule.groups)
                    {
                        foreach (DzylPrizeTeam dzylPrizeTeam in groups.teams)
                        {
                            // Rule ids are compared as strings against the full play id, so the
                            // first matching rule in any group or team ends the search.
                            var tempRule = dzylPrizeTeam.rules.FirstOrDefault(t => t.id.ToString().Equals(gameId));
                            if (tempRule != null)
                            {
                                // Plays with several odds carry pipe-separated peilv and discount
                                // lists paired by index. The discount list needs at least as many
                                // entries as peilv, otherwise an index error drops to the
                                // fallback.
                                if (tempRule.peilv.Contains("|"))
                                {
                                    var ps = tempRule.peilv.Split('|');

                                    var discounts = tempRule.discount.Split('|');
                                    List<string> dzs = new List<string>();
                                    for (int i = 0; i < ps.Length; i++)
                                    {
                                        // Example: Prize "1960", peilv "9.8|19.6", discount "1|1"
                                        // gives 1960/2000 = 0.98, then 0.98×9.8 = 9.604 and
                                        // 0.98×19.6 = 19.208.
                                        decimal realPl = decimal.Parse(Prize) / 2000M * decimal.Parse(ps[i]) * decimal.Parse(discounts[i]);
                                        // The value is rounded to four places here and then
                                        // formatted to three places, so 1.23456 becomes 1.2346 and
                                        // then "1.235".
                                        realPl = decimal.Round(realPl, 4);
                                        dzs.Add(realPl.ToString("0.000"));
                                    }
                                     
                                    
                                    // Continuing the example, the cached and returned text is
                                    // "9.604:19.208", with colons between the odds.
                                    str = string.Join(":", dzs.ToArray());
                                    PrizeStorage.Add(key, str);
                                    return str;
                                }

                                // Single-odds path. A discount that is missing, unparseable or
                                // zero is treated as 1, so the odds are only scaled by the mode
                                // value.
                                decimal pl = decimal.Parse(tempRule.peilv);
                                decimal discount;
                                decimal.TryParse(tempRule.discount, out discount);
                                if (discount == decimal.Zero)
                                {
                                    discount = decimal.One;
                                }
                                // Example: Prize "1950", peilv "1000", discount "0.95" gives
                                // 0.975×1000×0.95 = 926.25, which is returned as "926.250".
                                decimal realPrize = decimal.Parse(Prize) / 2000M * pl * discount;
                                realPrize = decimal.Round(realPrize, 4);
                                PrizeStorage.Add(key, realPrize.ToString("0.000"));
                                return realPrize.ToString("0.000");
                            }
                        }
                    }
                }

            }
            catch
            {            }

            // Reached when the play has no id, when no rule matches, or when anything above
            // throws, for example a non-numeric Prize or a reply that does not parse.
            return base.GetPrize(pType, playName);
        }
        
        /// <summary>
        /// Refreshes AppInfo.Account.BankBalance from the wallet entry whose token_id matches
        /// AppStatus.BalanceType; pInfo is not touched.
        /// </summary>
        public override void GetAccountsMem(LotteryType pType, SCAccountData pInfo)
        {
            try
            {
                string accountsMemLine = this.GetAccountsMemLine(pType);
                string referer = this.GetIndexLine();
                string responseText = "";
                string postContent = "";
                HttpHelper.GetResponse(ref responseText, accountsMemLine, "POST", postContent, referer, 10000, "UTF-8");
                DzylMoneyResponse respJson = Newtonsoft.Json.JsonConvert.DeserializeObject<DzylMoneyResponse>(responseText);
                // If no wallet entry matches, info is null and the next line throws; the empty
                // catch then leaves the previous balance in place.
                DzylMoney info = respJson.data.FirstOrDefault(t => t.token_id.ToString().Equals(AppStatus.BalanceType));
                AppInfo.Account.BankBalance = info.money;
            }
            catch
            {            }
        }

        /// <summary>
        /// Returns the platform's token and system settings reply, or the base class result when
        /// the request or parsing throws.
        /// </summary>
        public override DzylAppBaseResponse GetBalanceTypeDic()
        {
            DzylAppBaseResponse respJson;

            try
            {
                string referer = this.GetIndexLine();
                string responseText = "";
                string url = this.GetLine() + "/app/base";
                // The HTTP status is not checked; an error body that fails to parse goes to the
                // catch, and one that parses is returned as it is.
                HttpStatusCode result  =HttpHelper.GetResponse(ref responseText, url, "POST", string.Empty, referer, 10000, "UTF-8");
                
                respJson = Newtonsoft.Json.JsonConvert.DeserializeObject<DzylAppBaseResponse>(responseText);
            }
            catch (Exception) 
            {
                respJson = base.GetBalanceTypeDic();
            }

            return respJson;
        }

        /// <summary>
        /// Logs in with a JSON username and password post. If the first reply has no token, it may
        /// try once more with a validation code. On success the token is stored for later
        /// HttpHelper requests.
        /// </summary>
        public override bool WebLoginMain(string pID, string pW, ref string pHint)
        {
            string responseText = string.Empty;
            LoginInput input = new LoginInput()
            {
                username = pID,
                password = pW
            };
            // The first attempt leaves valid null, and LoginInput's source defaults to 1. Any
            // status other than OK fails at once without reading the body.
            HttpStatusCode statusCode = HttpHelper.GetResponse1(ref responseText, GetLoginLine(), "POST", input.ToJson(), GetLoginLine(), 10000, "UTF-8", true, "", false);
            if (statusCode != HttpStatusCode.OK)
            {
                pHint = "登录失败";
                return false;
            }

            LoginResponse response;
            try
            {
                // A body that is not valid JSON is logged with the username and raw reply, and the
                // login fails.
                response = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(responseText);
            }
            catch
            {
                pHint = "登录失败";
                WebLog.WebLogAgent.Warn("登录失败, " + input.username + " - " + responseText);

                return false;
            }

           
            try
            {
                // Success needs both code 200 and a non-empty token in data; the token becomes the
                // Authorization header value.
                if (response.code == 200 && !string.IsNullOrEmpty(response.data))
                {
                    HttpHelper.BetsTokenKey = "Authorization";
                    HttpHelper.BetsTokenValue = response.data;

                    return true;
                }

                // The retry runs when the message contains "异地登陆" or data is blank. A null data
                // makes Trim throw into the catch, which then reports response.msg.
                if (response.msg.Contains("异地登陆") || string.IsNullOrEmpty(response.data.Trim()))
                {
                    // CommonMethod.WebLogin_ValidCode receives the server message and returns the
                    // code that is placed in the second request's valid field.
                    string valid = CommonMethod.WebLogin_ValidCode(response.msg, "", "", false, "");

                    input = new LoginInput()
                    {
                        username = pID,
                        password = pW,
                        valid = valid,
                    };

                    
                    HttpHelper.GetResponse1(ref responseText, GetLoginLine(), "POST", input.ToJson(), GetLoginLine(), 10000, "UTF-8", true, "", false);

                    // A second reply that does not parse throws into the catch, which logs it and
                    // keeps the first response's message as the hint.
                    response = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(responseText);
                    if (response.code == 200 && !string.IsNullOrEmpty(response.data))
                    {
                        HttpHelper.BetsTokenKey = "Authorization";
                        HttpHelper.BetsTokenValue = response.data;

                        return true;
                    }

                }

                // Every failed path that gets this far reports the server's own message.
                pHint = response.msg;

            }
            catch
            {
                WebLog.WebLogAgent.Warn("登录失败, " + input.username + " - " + responseText);

                // response can only be null here if deserialization returned null, so the fixed
                // failure text covers that case.
                pHint = response?.msg ?? "登录失败";
            }

            return false;
        }

        /// <summary>
        /// Wraps one plan in a list so single and batch bets share the same request-building path.
        /// </summary>
        public override bool BetsMain(SCPlan plan, ref string pHint)
        {
            var planList = new List<SCPlan>() { plan };
            return BetsMain(planList, ref pHint);
        }

        /// <summary>
        /// Sends the bets of all plans in one request. bet_no and game_id for the whole request
        /// come from the last plan processed, so the plans are expected to share a lottery and an
        /// issue.
        /// </summary>
        public override bool BetsMain(List<SCPlan> planList, ref string pHint)
        {
            try
            {
                // Only the first plan's type is used, to choose the URL. An empty list throws here
                // and the method returns false.
                SCPlan basePlan = planList[0];
                string url = GetBetsLine(basePlan.Type);
                string responseText = "";
                string lotteryID = string.Empty;
                string expect = string.Empty;
                List<DzylBetNumber> betNumbers = new List<DzylBetNumber>();

                foreach (var plan in planList)
                {
                    Dictionary<string, Dictionary<string, List<string>>> playSelectedNumbersList = plan.PlaySelectedNumbersList;

                    foreach (string pgClass in playSelectedNumbersList.Keys)
                    {
                        Dictionary<string, List<string>> dictionary = playSelectedNumbersList[pgClass];
                        foreach (string playName in dictionary.Keys)
                        {
                            // Disabled plays are skipped, so a plan whose plays are all disabled
                            // adds nothing.
                            if (plan.IsPlayDisabled(playName, true))
                            {
                                continue;
                            }

                            List<string> pNumberList = plan.GetPTNumberList(dictionary[playName]);
                            int times = Convert.ToInt32(plan.AutoTimes(playName, true)); // unit倍数
                            // The bet count is worked out again from the same platform-formatted
                            // number list that was just built.
                            int betCount = CommonMethod.GetBetsCodeCount(plan.GetPTNumberList(dictionary[playName]), plan.Play, plan.RXWZ); // 注数                        

                            // plan.Money is the unit stake before currency conversion, kept to
                            // nine decimal places throughout.
                            decimal unit = Math.Round((decimal)plan.Money, 9);// unit金额
                                                                   
                            // Balance type "15" is converted only when the settle currency is "1".
                            // Type "11" is always divided by its own rate and re-multiplied by
                            // rate "15" when settling in "15". Any other type keeps the unit
                            // unchanged.
                            if (AppStatus.BalanceType.Equals("15"))
                            {
                                if (AppStatus.SettleCurrencyType.Equals("1"))
                                {
                                    unit = Math.Round(unit / AppStatus.CurrencyExchangeRate["15"], 9);
                                }
                            }

                            else if (AppStatus.BalanceType.Equals("11"))
                            {
                                // Example: Money 2 with rate "11" of 7.2 gives 0.277777778, and a
                                // rate "15" of 7 then gives 1.944444446. A missing rate key
                                // throws, and the bet fails.
                                unit = Math.Round(unit / AppStatus.CurrencyExchangeRate["11"], 9);
                                if (AppStatus.SettleCurrencyType.Equals("15"))
                                {
                                    unit *= AppStatus.CurrencyExchangeRate["15"];
                                    unit = Math.Round(unit, 9);
                                }
                            }

                            // The total is not rounded. Example: 3 times × 0.277777778 × 10 bets =
                            // 8.33333334.
                            decimal money = times * unit * betCount;

                            string numberStr = GetNumberList1(pNumberList, plan.Play);
                            // Plays with chosen positions get a prefix such as "万百个|" in front of
                            // the numbers, built from RXWZ.
                            int rxResult = plan.RXWZ?.Count ?? 0;
                            if (rxResult > 0)
                            {
                                string terms = GetRXWZString(plan.RXWZ);
                                numberStr = terms + "|" + numberStr;
                            }

                            DzylBetNumber dzylBetNumber = new DzylBetNumber()
                            {
                                rule_id = int.Parse(GetPlayMethodID(plan.Type, plan.Play)),
                                bet_no = plan.CurrentExpect,
                                bet_number = numberStr,
                                money_unit = unit,
                                zhushu = betCount,
                                multiple = times,
                                money = money
                            };

                            betNumbers.Add(dzylBetNumber);
                        }
                    }

                    
                    // These are overwritten on each plan, which is why the last plan decides the
                    // request header fields.
                    lotteryID = GetBetsLotteryID(plan.Type);
                    expect = plan.CurrentExpect;                   
                }


                // When every play was skipped, success is reported without anything being sent to
                // the server.
                if (betNumbers.Count == 0)
                {
                    pHint = "投注成功";
                    return true;
                }

                // token_id tells the server which balance to spend and must be the numeric
                // AppStatus.BalanceType; source is fixed at 1.
                DzylAddBet addBet = new DzylAddBet
                { bet_no = expect, game_id = int.Parse(lotteryID), bet_numbers = betNumbers, source = 1, token_id = int.Parse(AppStatus.BalanceType) };

                HttpHelper.GetResponse1(ref responseText, url, "POST", addBet.ToJson(), url, AppInfo.BetTimeout, "UTF-8", true, "", true);

                DzylAddBetResponse applyBetResponse = JsonConvert.DeserializeObject<DzylAddBetResponse>(responseText);
                bool success = applyBetResponse.code == 200;
                // Success depends only on code 200. The hint prefers the data text and uses msg
                // when data is null.
                pHint = applyBetResponse.data ?? applyBetResponse.msg;
                return success;

            }
            catch (Exception ex)
            {
                // Any exception is logged and false is returned, with pHint left as the caller
                // passed it.
                WriteDebugLog.WriteError(ex.ToString(), "");
                return false;
            }

        }
       
       

        /// <summary>
        /// Turns zero-based position indexes into the platform's position characters. Example: [0,
        /// 3] becomes "14" and then "万十".
        /// </summary>
        public override string GetRXWZString(List<int> pRXWZ)
        {
            string terms = "";
            if (pRXWZ != null)
            {
                List<int> rxNumList = new List<int>();
                for (int ii = 0; ii < pRXWZ.Count; ii++)
                {
                    // Indexes are shifted to 1-based digits so they match the replacement table
                    // keys below.
                    rxNumList.Add(pRXWZ[ii] + 1);
                }

                // With an empty separator the digits run together; a null list leaves terms empty,
                // and the empty string is returned.
                terms = CommonMethod.IntListToString(rxNumList, string.Empty);

            }

            Dictionary<string, string> dicRXWZ = new Dictionary<string, string>()
            {
                {"1","万" },
                {"2","千"},
                {"3","百"},
                {"4","十"},
                {"5","个"}
            };

            // Each replacement puts in a non-digit character, so later replacements cannot change
            // earlier results. Digits outside 1–5 are left as they are.
            foreach (var rx in dicRXWZ)
            {
                terms = terms.Replace(rx.Key, rx.Value);
            }

            return terms;
        }

        /// <summary>
        /// 转报文类型
        /// </summary>
        /// <param name="pNumberList"></param>
        /// <param name="playName"></param>
        /// <param name="pRXWZ"></param>
        /// <returns></returns>
        public override string GetNumberList1(List<string> pNumberList, string playName, List<int> pRXWZ = null)
        {
            // The format is chosen by the current lottery group in AppInfo, not by any argument. A
            // group that matches no branch returns the empty string.
            string result = "";
            if (AppInfo.Current.Lottery.Group == LotteryGroup.GPSSC)
            {
                if (CommonMethod.PlayHasRXWZ(playName))
                {
                    List<string> list = new List<string>();
                    for (int ii = 0; ii < pNumberList.Count; ii++)
                    {
                        string strRXWZ = pNumberList[ii];
                        list.Add(strRXWZ);
                    }

                    // Chosen-position plays keep each entry whole, join them with commas and
                    // remove any star placeholders.
                    result = CommonMethod.ListToString(list, ",");

                    result = result.Replace("*", ""); // 处理掉可能出现的*号
                }
                else if (playName.Contains("不定位") || playName.Contains("一帆风顺") || playName.Contains("好事成双"))
                {
                    result = CommonMethod.GetNumberList(pNumberList);
                }
                else if (playName.Contains("组选24") || playName.Contains("组选120"))
                {
                    // Group-of-24 and group-of-120 numbers are sent as one string with no
                    // separators.
                    result = string.Join("", pNumberList.ToArray());
                }
                else if (playName.Contains("二大小单双"))
                {
                    // Only the first entry is used, with its dashes turned into commas. The list
                    // must not be empty, because a null result would make Replace throw.
                    result = pNumberList.FirstOrDefault();
                    result = result.Replace("-", ",");
                }
                else if (playName.Contains("定位胆"))
                {
                    // The fourth character of the play name is looked up in AppInfo.PositionIndex
                    // to find which of the five slots holds the numbers.
                    int key = AppInfo.PositionIndex[playName[3].ToString()];
                    List<string> list = new List<string>();
                    for (int ii = 0; ii < 5; ii++)
                    {
                        string strDWD = "*";
                        if (ii == key)
                        {
                            strDWD = CommonMethod.GetNumberList(pNumberList);
                        }

                        list.Add(strDWD);
                    }

                    result = CommonMethod.ListToString(list, ",");
                    // Example: slot 2 gives "*,*,X,*,*", which becomes ",,X,,". Empty slots keep
                    // their commas so the positions still line up.
                    result = result.Replace("*", ""); // 处理掉可能出现的*号
                }
                else if (CommonMethod.PlayHasTernaryChoform(playName))
                {
                    result = CommonMethod.ListToString(pNumberList, ",");
                }
                else if (CommonMethod.PlayHasStandardOptional(playName))
                {
                    if (playName.Contains("复式"))
                    {
                        result = CommonMethod.GetNumberList(pNumberList);
                    }
                    else
                    {
                        result = CommonMethod.ListToString(pNumberList, ",");
                    }
                }
                else
                {
                    result = CommonMethod.ListToString(pNumberList, ",");
                }
            }
            else if (AppInfo.Current.Lottery.Group == LotteryGroup.GP11X5)
            {
                // Only these two kinds of 11-pick-5 play produce text; any other play name leaves
                // result empty.
                if (CommonMethod.PlayIsFS(playName))
                {
                    result = CommonMethod.ListToString(pNumberList, ",");
                }
                else if (CommonMethod.PlayHasRXWZ(playName))
                {
                    result = CommonMethod.ListToString(pNumberList, " ");
                }

                // Removing spaces turns the space-joined single-entry list into one continuous
                // string, and it also strips spaces inside comma-joined entries.
                result = result.Replace(" ", "");
            }
            else if (AppInfo.Current.Lottery.Group == LotteryGroup.GPPK10)
            {                                
                if (CommonMethod.PlayIsFS(playName))
                {
                    result = CommonMethod.ListToString(pNumberList, ",");
                }
                else if (CommonMethod.PlayHasRXWZ(playName))
                {
                    result = CommonMethod.ListToString(pNumberList, ",");
                    result = result.Replace("*", "");
                }
                else if (CommonMethod.PlayHasRXWZ1(playName))
                {
                    result = CommonMethod.ListToString(pNumberList, ",");
                }
                else
                {
                    // Fixed-position PK10 plays place the numbers in one slot: first place is
                    // index 0, second place is index 1, and any other rank comes from GetPlayRank
                    // minus 1.
                    int tmpPan = -1;
                    if (playName.Contains("冠军"))
                    {
                        tmpPan = 0;
                    }
                    else if (playName.Contains("亚军"))
                    {
                        tmpPan = 1;
                    }
                    else
                    {
                        tmpPan = CommonMethod.GetPlayRank(playName) - 1;
                    }

                    List<string> list = new List<string>();

                    // The "猜冠军猜冠军" play, which also contains "冠军", gets a single slot and so no
                    // empty commas; every other play gets ten slots.
                    int value = playName == "猜冠军猜冠军" ? 1 : 10;
                    for (int ii = 0; ii < value; ii++)
                    {
                        string str = "*";
                        if (ii == tmpPan)
                        {
                            str = CommonMethod.ListToString(pNumberList, " ");
                        }

                        list.Add(str);
                    }

                    result = CommonMethod.ListToString(list, ",");
                    // Example: index 2 with ["01","05"] gives ",,01 05,,,,,,," before the final
                    // space removal turns it into ",,0105,,,,,,,".
                    result = result.Replace("*", "");
                }

                result = result.Replace(" ", "");
            }
            else if (AppInfo.Current.Lottery.Group == LotteryGroup.GP3D)
            {
                // 3D numbers are joined with no separator, and dash separators inside the entries
                // become commas.
                result = string.Join("", pNumberList.ToArray());
                result = result.Replace("-", ",");
            }

            return result;
        }

        /// <summary>
        /// 获取下注的玩法编码
        /// </summary>
        /// <param name="pType"></param>
        /// <param name="playName"></param>
        /// <returns></returns>
        public override string GetPlayMethodID(LotteryType pType, string playName)
        {
            // Looks up the exact play name within the current lottery group. Names that match
            // nothing leave the id empty, and for the lotteries rewritten by ReplaceMethodId that
            // empty id makes Substring throw.
            string id = "";
            #region 时时彩的编码
            if (AppInfo.Current.Lottery.Group == LotteryGroup.GPSSC)
            {
                switch (playName)
                {
                    case "前三直选单式":
                        id = "1015"; break;
                    case "前三直选复式":
                        id = "1014"; break;
                    case "前三组三复式":
                        id = "1019"; break;
                    case "前三组六复式":
                        id = "1020"; break;
                    case "前三混合组选":
                        id = "1023"; break;
                    case "后三直选单式":
                        id = "1001"; break;
                    case "后三直选复式":
                        id = "1000"; break;
                    case "后三组三复式":
                        id = "1005"; break;
                    case "后三组六复式":
                        id = "1006"; break;
                    case "后三混合组选":
                        id = "1009"; break;
                    case "中三直选单式":
                        id = "1093"; break;
                    case "中三直选复式":
                        id = "1092"; break;
                    case "中三组三复式":
                        id = "1097"; break;
                    case "中三组六复式":
                        id = "1098"; break;
                    case "中三混合组选":
                        id = "1101"; break;

                    case "前二直选单式":
                        id = "1029"; break;
                    case "前二直选复式":
                        id = "1028"; break;
                    case "前二组选单式":
                        id = "1037"; break;
                    case "前二组选复式":
                        id = "1036"; break;
                    case "后二直选单式":
                        id = "1033"; break;
                    case "后二直选复式":
                        id = "1032"; break;
                    case "后二组选单式":
                        id = "1041"; break;
                    case "后二组选复式":
                        id = "1040"; break;

                    case "后四直选单式":
                        id = "1065"; break;
                    case "后四直选复式":
                        id = "1064"; break;
                    case "后四组选24":
                        id = "1067"; break;

                    case "五星直选单式":
                        id = "1078"; break;
                    case "五星直选复式":
                        id = "1077"; break;
                    case "五星组选120":
                        id = "1080"; break;

                    case "任三直选单式":
                        id = "1056"; break;
                    case "任三直选复式":
                        id = "1055"; break;

                    case "任三组三复式":
                        id = "1058"; break;
                    case "任三组三单式":
                        id = "1059"; break;
                    case "任三组六复式":
                        id = "1060"; break;
                    case "任三组六单式":
                        id = "1061"; break;
                    case "任二直选单式":
                        id = "1050"; break;
                    case "任二直选复式":
                        id = "1049"; break;
                    case "任二组选单式":
                        id = "1053"; break;
                    case "任二组选复式":
                        id = "1052"; break;
                    case "任四直选单式":
                        id = "1075"; break;
                    case "任四直选复式":
                        id = "1076"; break;

                    case "任三混合组选":
                        id = "1062"; break;
                    case "前三组选包胆":
                        id = "1022"; break;
                    case "中三组选包胆":
                        id = "1100"; break;
                    case "后三组选包胆":
                        id = "1008"; break;
                    case "前二组选包胆":
                        id = "1039"; break;
                    case "后二组选包胆":
                        id = "1043"; break;
                    case "趣味一帆风顺":
                        id = "1088"; break;
                    case "趣味好事成双":
                        id = "1089"; break;
                    case "大小单双前二大小单双":
                        id = "1047"; break;
                    case "大小单双后二大小单双":
                        id = "1045"; break;
                    case "任二直选和值":
                        id = "1051"; break;
                    case "任三直选和值":
                        id = "1057"; break;
                    case "任二组选和值":
                        id = "1054"; break;
                    case "任三组选和值":
                        id = "1063"; break;

                    default:


                        // This break exits the outer switch, so every play name containing "定位胆"
                        // gets the one shared id no matter which position it names.
                        if (playName.Contains("定位胆"))
                        {
                            id = "1044"; break;
                        }
                        // Play names not matched by the first switch are tried against these extra
                        // names. Anything still unmatched keeps the empty id.
                        switch (playName)
                        {
                            case "新龙虎万千":
                                id = "1146"; break;
                            case "新龙虎万百":
                                id = "1147"; break;
                            case "新龙虎万十":
                                id = "1148"; break;
                            case "新龙虎万个":
                                id = "1149"; break;
                            case "新龙虎千百":
                                id = "1150"; break;
                            case "新龙虎千十":
                                id = "1151"; break;
                            case "新龙虎千个":
                                id = "1152"; break;
                            case "新龙虎百十":
                                id = "1153"; break;
                            case "新龙虎百个":
                                id = "1154"; break;
                            case "新龙虎十个":
                                id = "1155"; break;

                            case "龙虎万千":
                                id = "1104"; break;
                            case "龙虎万百":
                                id = "1105"; break;
                            case "龙虎万十":
                                id = "1106"; break;
                            case "龙虎万个":
                                id = "1107"; break;
                            case "龙虎千百":
                                id = "1108"; break;
                            case "龙虎千十":
                                id = "1109"; break;
                            case "龙虎千个":
                                id = "1110"; break;
                            case "龙虎百十":
                                id = "1111"; break;
                            case "龙虎百个":
                                id = "1112"; break;
                            case "龙虎十个":
                                id = "1113"; break;
                            case "不定位后三一码":
                                id = "1114"; break;
                            case "不定位后三二码":
                                id = "1115"; break;
                            case "不定位前三一码":
                                id = "1116"; break;
                            case "不定位前三二码":
                                id = "1117"; break;
                            case "不定位中三一码":
                                id = "1118"; break;
                            case "不定位中三二码":
                                id = "1119"; break;
                            case "不定位后四一码":
                                id = "1122"; break;
                            case "不定位后四二码":
                                id = "1123"; break;
                            case "不定位前四一码":
                                id = "1120"; break;
                            case "不定位前四二码":
                                id = "1121"; break;
                            case "不定位五星一码":
                                id = "1124"; break;
                            case "不定位五星二码":
                                id = "1125"; break;
                            case "不定位五星三码":
                                id = "1126"; break;

                        }
                        break;

                }
            }
            #endregion
            #region 11选5编码
            else if (AppInfo.Current.Lottery.Group == LotteryGroup.GP11X5)
            {
                // 11-pick-5 supports only these exact names; there is no default branch here.
                switch (playName)
                {
                    case "前三直选单式":
                        id = "3001"; break;
                    case "前二直选单式":
                        id = "3006"; break;


                    case "任选复式一中一":
                        id = "3014"; break;
                    case "任选复式二中二":
                        id = "3015"; break;
                    case "任选复式三中三":
                        id = "3016"; break;
                    case "任选复式四中四":
                        id = "3017"; break;
                    case "任选复式五中五":
                        id = "3018"; break;
                    case "任选单式一中一":
                        id = "3022"; break;
                    case "任选单式二中二":
                        id = "3023"; break;
                    case "任选单式三中三":
                        id = "3024"; break;
                    case "任选单式四中四":
                        id = "3025"; break;
                    case "任选单式五中五":
                        id = "3026"; break;
                }
            }
            #endregion
            #region PK10编码
            else if (AppInfo.Current.Lottery.Group == LotteryGroup.GPPK10)
            {
                switch (playName)
                {
                    case "猜冠军猜冠军":
                        id = "4000"; break;

                    case "猜前三单式":
                        id = "4004"; break;
                    case "猜前三复式":
                        id = "4003"; break;
                    case "猜前二单式":
                        id = "4002"; break;
                    case "猜前二复式":
                        id = "4001"; break;
                    case "猜前四单式":
                        id = "4006"; break;
                    case "猜前四复式":
                        id = "4005"; break;
                    case "猜前五单式":
                        id = "4008"; break;
                    case "猜前五复式":
                        id = "4007"; break;
                    case "猜前二和值":
                        id = "4033"; break;
                    case "猜前三和值":
                        id = "4036"; break;
                    default:
                        // As with the first group, every PK10 "定位胆" position shares a single id.
                        if (playName.Contains("定位胆"))
                        {
                            id = "4011"; break;
                        }
                        break;
                }
            }
            #endregion
            #region 3D编码
            else if (AppInfo.Current.Lottery.Group == LotteryGroup.GP3D)
            {
                switch (playName)
                {

                    case "三同号单选三同号单选":
                        id = "5004"; break;

                    case "三连号通选三连号通选":
                        id = "5007"; break;

                    case "二同号复选二同号复选":
                        id = "5002"; break;

                    case "三不同号标准":
                        id = "5005"; break;
                    case "三不同号单式":
                        id = "5006"; break;
                    case "二不同号标准":
                        id = "5003"; break;

                    case "和值和值":
                        id = "5000"; break;
                    case "二同号单选复式":
                        id = "5001"; break;
                    case "单号复选单号复选":
                        id = "5008"; break;

                }
            }
            #endregion

            // The group-specific id is then rewritten for certain lottery ids, so both betting and
            // prize lookup see the rewritten value.
            id = ReplaceMethodId(AppInfo.Current.Lottery.ID, id);


            return id;
        }

        private string ReplaceMethodId(string lotteryName, string methodId)
        {
            // For these lottery ids the leading digit is replaced with "2", for example "1015"
            // becomes "2015". The id must be at least one character long, otherwise Substring
            // throws.
            List<string> mainShow = new List<string>() { "ETHLFFC", "ETHL3FC", "TRXFFC", "TRX3FC", "BALFC" };

            if (mainShow.Contains(lotteryName))
            {
                methodId = methodId.Substring(1);
                methodId = "2" + methodId;
            }

            return methodId;
        }

        /// <summary>
        /// 获取下注的彩种ID
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        public override string GetBetsLotteryID(LotteryType pType)
        {
            // When the configuration has no entry, TryGetValue sets value to null, so null is
            // returned and BetsMain's int.Parse fails that batch.
            string value = string.Empty;
            if (AppInfo.Account.Configuration.LotteryPlatformMapping.TryGetValue(pType.ToString(), out value))
            {
                return value;
            }

            return value;
        }
    }

    /// <summary>
    /// Request body for the login endpoint. Property names are used as the JSON field names when
    /// ToJson serializes it.
    /// </summary>
    public class LoginInput
    {
        public string password { get; set; }

        public string username { get; set; }

        /// <summary>
        /// Left null on the first login attempt and filled with the validation code on the retry.
        /// </summary>
        public string valid { get; set; }

        public int source { get; set; } = 1;

    }

    /// <summary>
    /// Common reply envelope. In this file code 200 is treated as success, msg carries the server's
    /// text, and data holds the typed payload.
    /// </summary>
    public class DzylResponse<T>
    {
        public int code { get; set; }

        public string msg { get; set; }

        public T data {get;set; }


    }

    /// <summary>
    /// For login, data is the token text that goes into the Authorization header.
    /// </summary>
    public class LoginResponse : DzylResponse<string> 
    {
    }

    /// <summary>
    /// Issue timing payload: the current issue number, the next time as text and the issue numbers
    /// that follow.
    /// </summary>
    public class DzylOpenTime
    {
        public string bet_no { get; set; }

        public string next_time { get; set; }

        public IEnumerable<string> after_bet_no { get; set; }

        public int nums { get; set; }       
    }

    public class DzylOpenTimeResponse : DzylResponse<DzylOpenTime> 
    {

    }

    /// <summary>
    /// One draw record holding its block, hash, issue number, opened numbers and open time, all
    /// kept as text.
    /// </summary>
    public class DzylOpenCode
    {
        public string block { get; set; }

        public string hash { get; set; }

        public string bet_no { get; set; }

        public string bet_open_number { get; set; }

        public string open_time { get; set; }
    }

    public class DzylOpenCodeResponse : DzylResponse<List<DzylOpenCode>>
    {

    }

    /// <summary>
    /// One wallet entry. token_id is compared as a string with AppStatus.BalanceType, and money is
    /// copied into BankBalance.
    /// </summary>
    public class DzylMoney
    {
        public int token_id { get; set; }

        public double money { get; set; }

        public double usdt { get; set; }
    }

    public class DzylMoneyResponse : DzylResponse< List<DzylMoney>> 
    {
    }

    /// <summary>
    /// Platform base data returned by GetBalanceTypeDic: the tokens dictionary and the system
    /// settings.
    /// </summary>
    public class DzylAppBase
    {
        public  Dictionary<string, string> tokens { get; set; }

        public DzylAppBaseSystemConfig system_config { get; set; }

    }

    /// <summary>
    /// System settings are all kept as text, so callers must parse any numeric or status values
    /// themselves.
    /// </summary>
    public class DzylAppBaseSystemConfig
    {
       public string maxBindWalletMoney { get; set; }

       public string usdt2rmb  { get; set; }

       public string betStatus { get; set; }

       public string rechargeStatus { get; set; }

       public string maxWithdrawNum { get; set; }

       public string maintenance { get; set; }

       public string minBetMoney { get; set; }

       public string minChargeMoney { get; set; }


    }

    

    /// <summary>
    /// Envelope type returned by the override of GetBalanceTypeDic and by the base fallback it
    /// uses.
    /// </summary>
    public class DzylAppBaseResponse : DzylResponse<DzylAppBase> 
    {

    }
}
