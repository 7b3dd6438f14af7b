Logout()
{
	// signs the user out
	web_reg_save_param_ex("ParamName=Token", "LB=token=", "RB=&", LAST);
	web_submit_form("logout", "Snapshot=t3.inf", ITEMDATA, LAST);
	lr_output_message("done");
	return 0;
}
