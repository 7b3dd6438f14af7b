Action()
{
	// Correlation comment: Original value='8f2a' Name='SessionId'
	web_reg_save_param("SessionId", "LB=sid=", "RB=&", LAST);
	web_url("login", "URL=http://localhost:8080/login", "Resource=0", "Snapshot=t1.inf", "Mode=HTML", LAST);
	lr_think_time(2);
	web_custom_request("order", "URL=http://localhost:8080/order?sid=8f2a", "Method=POST", "Body=<order><sid>8f2a</sid></order>", "Snapshot=t2.inf", LAST);

	return 0;
}
